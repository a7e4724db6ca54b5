/*
 * An exit hideout that counts as available only when no victims are left alive and it is empty.
 * Whenever its state changes to Full, it asks the stage to check for the end of the level.
 */
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Entities
{
	internal class ExitHideout : Hideout
	{
		public ExitHideout(Stage stage, Vector2 startPosition, string id, Vector2 size)
			: base(stage, startPosition, size, id, 3, false)
		{
			// Check runs on every state change that the base class raises, but it acts only on
			// Full.
			this.OnStateChange += this.Check;
		}

		private void Check(Entity ent)
		{
			if (this.State == HideoutState.Full)
			{
				this.Stage.CheckEndLevel();
			}
		}

		public override bool IsAvailable
		{
			get
			{
				return base.IsAvailable && this.CanExit;
			}
		}

		public bool CanExit
		{
			get
			{
				return this.Stage.AliveVictims <= 0 && this.State == HideoutState.Empty;
			}
		}	
		
		public override void Update()
		{
			base.Update();
		}
	}
}
