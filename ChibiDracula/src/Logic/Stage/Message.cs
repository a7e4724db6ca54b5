/*
 * A positioned message with an id, a count of remaining uses and the default timer's time at
 * creation. It stays available until Consume has been called as many times as its instance count;
 * for example, 2 instances become unavailable after the second call.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage
{
	public class Message
	{
		private string id;
		
		private Vector2 position;

		private int instances;

		private long timeStamp;

		public string ID 
		{
			get
			{
				return this.id;
			}
		}

		public Vector2 Position
		{
			get
			{
				return this.position;
			}
		}

		public long TimeStamp
		{
			get
			{
				return this.timeStamp;
			}
		}

		public bool IsAvailable
		{
			get
			{
				return this.instances > 0;
			}
		}
		
		public Message(string id, Vector2 position, int instances)
		{
			this.id = id;
			this.position = position;
			this.instances = instances;

			// MessageManager compares this timestamp with the current time to expire old messages.
			this.timeStamp = Timer.DefaultTimer.TotalTime;
		}

		public void Consume()
		{
			this.instances--;
		}
	}
}
