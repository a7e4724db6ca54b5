/*
 * Holds the active stage messages and raises OnAddMessage for each one added. On each Update it
 * removes any message that is used up, or whose age on the default timer is over 100.
 */
using System;
using System.Collections.Generic;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage
{
	class MessageManager
	{
		public event Action<Message> OnAddMessage;

		private List<Message> messages;

		public List<Message> Messages
		{
			get
			{
				return this.messages;
			}
		}

		public void Update()
		{
			// The loop runs backwards so that RemoveAt does not shift unvisited items and cause
			// one to be skipped.
			for (int i = this.messages.Count - 1; i >= 0; i--)
			{
				Message m = this.messages[i];
				if (!m.IsAvailable || Timer.DefaultTimer.TimeSince(m.TimeStamp) > 100)
				{
					this.messages.RemoveAt(i);
				}
			}
		}

		public int Count
		{
			get
			{
				return this.messages.Count;
			}
		}

		public MessageManager()
		{
			this.messages = new List<Message>(10);
		}
                 
		public void AddMessage(string id, Microsoft.Xna.Framework.Vector2 position)
		{
			// Without an explicit count, a message can be consumed once.
			this.AddMessage(id, position, 1);
		}

		public void AddMessage(string id, Microsoft.Xna.Framework.Vector2 position, int instances)
		{
			Message m = new Message(id, position, instances);
			this.messages.Add(m);

			if (this.OnAddMessage != null)
			{
				this.OnAddMessage(m);
			}
		}
	}
}
