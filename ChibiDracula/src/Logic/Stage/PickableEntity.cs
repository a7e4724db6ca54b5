/*
 * A coin, key or power-up that the player collects on contact. After pickup it can be re-enabled
 * after a delay set through EnableIn. The static parsers map map-shape names to enum values,
 * falling back to PowerUp.None or PickableType.Coin for any other string.
 */
using System;
using Microsoft.Xna.Framework;
using ChibiDracula.Logic.Stage.Entities;

namespace ChibiDracula.Logic.Stage
{
	internal class PickableEntity : CharacterEntity
	{
		private bool enabled;
		private PickableType type;
		private PowerUp powerUp;
		private long enableTime;

		public static PowerUp ParsePowerUp(String powerup)
		{
			switch (powerup)
			{
				case "Decoy":
					return PowerUp.Decoy;
				case "Charm":
					return PowerUp.Charm;
				case "Cloak":
					return PowerUp.Cloak;
				case "Stun":
					return PowerUp.Stun;
			}

			return PowerUp.None;
		}

		public static PickableType ParseType(string type)
		{
			switch (type)
			{
				case "Power":
					return PickableType.Power;
				case "Key":
					return PickableType.Key;
			}

			// Any name other than "Power" or "Key", including null, is treated as a coin.
			return PickableType.Coin;
		}
		
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			protected set
			{
				// The state-change event fires only when the value really changes, so setting the
				// same value again stays silent.
				bool stateChange = this.enabled != value;

				this.enabled = value;
				if (stateChange)
				{
					this.InvokeStateChange();
				}
			}
		}

		public override bool IsAlive
		{
			get
			{
				return this.enabled;
			}
		}

		public PickableType Type
		{
			get
			{
				return this.type;
			}
		}

		public PowerUp PowerUp
		{
			get
			{
				return this.powerUp;
			}
		}

		public PickableEntity(Stage stage, Vector2 startPosition, Vector2 size, PickableType type, PowerUp powerUp): base(stage, startPosition, size.X * 0.5f)
		{
			this.enabled = true;
			this.type = type;
			// For non-Power pickables, powerUp is left at its default value whatever was passed
			// in.
			if (type == PickableType.Power)
			{
				this.powerUp = powerUp;
			}
		}

		public void EnableIn(int time)
		{
			// The delay counts from the stage timer's current time; for example, at TotalTime 5000
			// with time 300, the pickable re-enables once TotalTime passes 5300.
			this.enableTime = this.Stage.Timer.TotalTime + time;
		}
		
		public override void Update()
		{
			if (this.Enabled)
			{
				if (this.Enabled && this.IsCollidingWith(this.Stage.Player))
				{
					// The pickable is disabled only when Pick returns true, so a refused pickup
					// stays in the world.
					this.Enabled = !this.Stage.Player.Pick(this);
				}
			}
			else if (this.enableTime != 0 && this.Stage.Timer.TotalTime > this.enableTime)
			{
				// An enableTime of 0 means no re-enable is pending, so it is reset here; a
				// pickable that was picked without a later EnableIn call stays disabled.
				this.Enabled = true;
				this.enableTime = 0;
			}
		}
	}
}
