/*
 * Moves a tile-sized physics body around the stage from gamepad input and mouse commands, and
 * tracks what the player holds and what they are doing. The player is always in one of four
 * states: Standard, Drinking, Hidden or Dead. Update runs only that state's branch each frame.
 * Power-up, stun and interaction timing is stored as Stage.Timer.TotalTime timestamps, and the
 * *TimeLeft properties turn these into remaining milliseconds. The events let the stage scene
 * react to picks, power-up use, hiding, unhiding, death and mouse commands without this class
 * knowing about that scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Quasar.Input;
using ChibiDracula.Items;
using ChibiDracula.Logic.Stage.Entities;
using Quasar.Meshes;
using Quasar; using Quasar.Global;
using System;

using ChibiDracula.Items.Game;
using Quasar.Elements;
using ChibiDracula.Scenes;
using ChibiDracula.Logic.Stage.Entities.NPCs;

namespace ChibiDracula.Logic.Stage {
	internal class Player : PhysicEntity{
		public enum MouseModes { None, Move, GoToEntity };

		#region Events
		public event Action<Player> OnPowerUpPick;
		public event Action<Player> OnPowerUpActivate;
		public event Action<Hideout, Vector2> OnHide;
		public event Action OnUnhide;
		public event Action OnDie;
		public event Action OnCommand;
		#endregion

		/// <summary>
		/// Timestamps set when Charm or Cloak is activated. CharmTimeLeft and CloakTimeLeft derive
		/// the remaining time from them.
		/// </summary>
		long charmTime;
		long cloakTime;
		PowerUp currentPowerUp;
		int keys;
		int coins;
		/// <summary>
		/// The pickable that supplied the current power-up. UsePowerUp, or picking another power-up,
		/// re-enables it 10000 ms later.
		/// </summary>
		PickableEntity lastPowerUp;
		PlayerState state;

		#region Properties
		public override bool IsAlive { get { return state != PlayerState.Dead; } }

		/// <summary>
		/// For example, if Charm was activated at 10000 and the time is now 13000, this gives 8000
		/// - 3000 = 5000. The far-past start value set in the constructor clamps to 0.
		/// </summary>
		public int CharmTimeLeft { get { return GameMath.Clamp(0, GameGlobals.PlayerPowerCharmTime, (int)(GameGlobals.PlayerPowerCharmTime - Stage.Timer.TimeSince(charmTime))); } }
		public int CloakTimeLeft { get { return GameMath.Clamp(0, GameGlobals.PlayerPowerCloakTime, (int)(GameGlobals.PlayerPowerCloakTime - Stage.Timer.TimeSince(cloakTime))); } }
		public PowerUp PowerUp {
			get { return currentPowerUp; }
			// The pick event is raised on every assignment, even when the value does not change.
			// UsePowerUp clears the field directly, so spending a power-up does not raise it.
			protected set {
				currentPowerUp = value;

				if (OnPowerUpPick != null) OnPowerUpPick(this);
			}
		}

		protected override void UpdateOrientation() {
			if (State != PlayerState.Drinking) {
				base.UpdateOrientation();
			}
		}

		public bool IsHolyStun { get { return isHolyStun; } }

		public int Keys { get { return keys; } }
		public int Coins { get { return coins; } }

		/// <summary>
		/// Returns false for any other pickable type, so the caller can tell that nothing was
		/// taken.
		/// </summary>
		public bool Pick(PickableEntity pickable) {
			switch (pickable.Type) {
				case PickableType.Power:
					if (currentPowerUp != PowerUp.None && lastPowerUp != null) lastPowerUp.EnableIn(GameGlobals.PowerUpRecoverTime);
					lastPowerUp = pickable;
					PowerUp = pickable.PowerUp;
					return true;
				case PickableType.Key:
					keys += 1;
					return true;
				case PickableType.Coin:
					coins += 1;
					return true;
				default:
					return false;
			}
		}

		public bool UseKey() {
			if (keys > 0) {
				keys -= 1;
				return true;
			}

			return false;
		}

		public PlayerState State {
			get { return state; }
			// InvokeStateChange runs only when the value actually differs, so setting the same
			// state twice raises no change.
			protected set {
				var changed = state != value;
				state = value;

				if (changed) InvokeStateChange();
			}
		}

		public PlayerIndex Owner { get { return owner; } }

		/// <summary>
		/// A stun lasts 1500 ms. While it lasts, Update halves the walking speed.
		/// </summary>
		public int StunTimeLeft { get { return GameMath.Clamp(0, GameGlobals.PlayerStunTime, (int)(GameGlobals.PlayerStunTime - Stage.Timer.TimeSince(this.stunTime))); } }
		public bool IsStunned { get { return StunTimeLeft > 0; } }

		public Camera GameCamera { get { return gameCamera; } set { gameCamera = value; } }
		#endregion

		PlayerIndex owner;

		long waitTime;
		long stunTime;

		DefaultXboxGamepadGroup inputGroup;
		Camera gameCamera;

		Hideout hideout;

		Interactable interactableEntity;

		MouseModes lastMouseMode = MouseModes.None;
		MouseModes mouseMode = MouseModes.None;
		Vector2 mouseTarget;
		Interactable mouseTargetEntity;

		/// <summary>
		/// The body radius is 0.35 of a tile width.
		/// </summary>
		public Player(Stage stage, PlayerIndex owner, Vector2 startPos) : base(stage, startPos, stage.Level.TileSize.X * 0.35f, false) {
			this.owner = owner;
			inputGroup = InputManager.Instance.CreateXboxGamepadGroup(owner);
			inputGroup.SetDeadZone(new Quasar.Input.Gamepad.DeadZoneSetting(Quasar.Input.Gamepad.DeadZoneTypes.Circular, 0.25f, 0.15f));
			InputManager.Instance.AddInputGroup(inputGroup);

			// Far-past timestamps make every timer read as expired at start. They also keep the
			// first interaction from being throttled.
			lastInteractionTime = stunTime = charmTime = cloakTime = -999999;
		}


		long lastInteractionTime;
		/// <summary>
		/// While hidden, only the current hideout is accepted, and only 500 ms after the last
		/// interaction. Without this, the same press that hid the player would unhide them at once.
		/// </summary>
		public void Interact(Interactable interactable) {
			if (State == PlayerState.Hidden) {
				if (interactable != hideout) return;
				if (Stage.Timer.TimeSince(lastInteractionTime) < GameGlobals.HideoutWaitTime) return;
			}

			if (interactable != null && interactable.IsAvailable) {
				interactable.Interact();
				lastInteractionTime = Stage.Timer.TotalTime;
			}
		}

		/// <summary>
		/// waitTime is recorded before the state changes. OnDie fires after the state is already
		/// Dead.
		/// </summary>
		public void Kill() {
			waitTime = Stage.Timer.TotalTime;
			State = PlayerState.Dead;
			if (OnDie != null) OnDie();
		}

		bool isHolyStun;
		/// <summary>
		/// Stun clears isHolyStun, so the flag has to be set after calling it.
		/// </summary>
		public void HolyStun() {
			Stun();
			isHolyStun = true;
		}

		public void Stun() {
			// Stuns are ignored while dead or hidden. A new stun restarts the full 1500 ms.
			if (IsAlive && state != PlayerState.Hidden) {
				isHolyStun = false;
				stunTime = Stage.Timer.TotalTime;
			}
		}
		/// <summary>
		/// OnPowerUpActivate fires before the slot is cleared, so handlers still see the power-up
		/// that was used. The Stun power-up only posts a message here.
		/// </summary>
		public void UsePowerUp() {
			if (currentPowerUp != PowerUp.None) {
				switch (currentPowerUp) {
					case PowerUp.Cloak:
						cloakTime = Stage.Timer.TotalTime;
						break;
					case PowerUp.Decoy:
						Stage.Decoy.Init(Position);
						break;
					case PowerUp.Charm:
						charmTime = Stage.Timer.TotalTime;
						break;
					case PowerUp.Stun:
						Stage.MessageManager.AddMessage("Stun", Position);
						break;
				}
				if (OnPowerUpActivate != null) OnPowerUpActivate(this);
				currentPowerUp = PowerUp.None;
				if (lastPowerUp != null) lastPowerUp.EnableIn(GameGlobals.PowerUpRecoverTime);
			}
		}

		/// <summary>
		/// The player is snapped 40 units short of the victim along the line to it, with the Y
		/// offset halved. For example, with the victim at (100,100) and the player at (100,0): dir
		/// = (0,100), which becomes (0,40) and then (0,20), so the position becomes (100,80).
		/// Update ends drinking after 2000 ms.
		/// </summary>
		public bool Drink(NPCEntity victim) {
            if (state != PlayerState.Hidden && state != PlayerState.Drinking && state != PlayerState.Dead) {
				this.entityBody.LinearVelocity = Vector2.Zero;
				State = PlayerState.Drinking;
				waitTime = Stage.Timer.TotalTime;

				Vector2 dir = victim.Position - Stage.Player.Position;
				Orientation = GameMath.VectorAngle(dir);
				dir = GameMath.VectorSetLength(dir, GameGlobals.BiteRadius);
				dir.Y = dir.Y * 0.5f;

				this.Position = victim.Position - dir;

				return true;
			}
			return false;
		}

		public ChibiDracula.Logic.Stage.Entities.Hideout Hideout { get { return hideout; } }

		/// <summary>
		/// The previous position is taken before the state changes, so OnHide receives the spot the
		/// player left. The interactable is cleared so nothing stays highlighted.
		/// </summary>
		public bool Hide(Hideout hideout) {
			if (state != PlayerState.Hidden && state != PlayerState.Dead) {
				this.hideout = hideout;
				Vector2 previousPos = Position;
				State = PlayerState.Hidden;
				interactableEntity = null;
				if (OnHide != null) OnHide(hideout, previousPos);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Unhiding is refused outside the playable stage state. The player is moved to the exit
		/// position first, then the nearby interactable is recomputed from that spot.
		/// </summary>
		public bool Unhide() {
			if (state == PlayerState.Hidden && Stage.IsInPlayableState) {
				Position = hideout.ExitPosition;
				State = PlayerState.Standard;
				hideout = null;
				if (OnUnhide != null) OnUnhide();
				UpdateInteractable();

				return true;
			}
			return false;
		}

		public override int GetUpdatePriority() {
			return (int)UpdatePriority.Player;
		}

		public override void Update() {
			if (Stage.IsInPlayableState) {
				#region PlayerLogic
				switch (state) {
					case PlayerState.Standard:
						// Any stick tilt is normalized to full speed. Mouse steering is then
						// added, and the sum is capped at length 1 before scaling to 200, or 100
						// while stunned.
						Vector2 movement = inputGroup.Movement();
						if (!GameMath.ZeroLength(movement)) movement.Normalize();
						UpdateMouseMovement(ref movement);
						if (movement.LengthSquared() > 1) movement.Normalize();
						entityBody.LinearVelocity = movement * GameGlobals.PlayerSpeed * (IsStunned ? GameGlobals.PlayerStunScale : 1); // Divide por dos si esta confundido

						UpdateInteractable();

						// Buttons act on release. A interacts with the nearest interactable and X
						// spends the power-up.
						if (inputGroup.ButtonAReleased()) Interact(interactableEntity);
						if (inputGroup.ButtonXReleased()) UsePowerUp();
						break;
					case PlayerState.Drinking:
						this.entityBody.LinearVelocity = Vector2.Zero;
						if (Stage.Timer.TimeSince(waitTime) > GameGlobals.PlayerDrinkTime) State = PlayerState.Standard;
						break;
					case PlayerState.Hidden:
						this.entityBody.LinearVelocity = Vector2.Zero;

						// While hidden, any pending mouse command tries to leave the hideout
						// through Interact, which is still subject to the 500 ms throttle.
						if (mouseMode != MouseModes.None) {
							// Si se clickó el hideout debemos deseleccionar
							if (mouseMode == MouseModes.GoToEntity && mouseTargetEntity == hideout)
								mouseMode = MouseModes.None;

							Interact(hideout);
						}
						if (inputGroup.ButtonAReleased()) Interact(hideout);
						break;

					case PlayerState.Dead:
						this.entityBody.LinearVelocity = Vector2.Zero;
						break;
				}
				#endregion
			} else this.entityBody.LinearVelocity = Vector2.Zero;

			base.Update();

			// This runs after base.Update. Each frame the player slides a 5·dt fraction of the
			// remaining distance toward the hideout's centre.
			if (state == PlayerState.Hidden) {
				Position = Vector2.Lerp(Position, hideout.Position, Stage.Timer.LastIntervalSeconds * 5);
			}
		}

		public Interactable InteractableEntity { get { return interactableEntity; } }
		/// <summary>
		/// The first interactable in Stage.Entities order that passes the range check wins. If none
		/// does, the field stays null.
		/// </summary>
		void UpdateInteractable() {
			interactableEntity = null;
			foreach (Entity entity in Stage.Entities) {
                if (entity is Interactable inter) {
					if (GameGlobals.CheckInteraction(inter, this)) {
						interactableEntity = inter;
						break;
					}
				}
			}
		}

		public MouseModes MouseMode { get { return mouseMode; } }
		public Vector2 MouseTarget { get { return mouseTarget; } }

		/// <summary>
		/// Arrival is within a quarter tile. With a 64-unit tile, maxLen is 16, so at distance 56
		/// the pull is (56 - 16) × 0.015 = 0.6, and beyond about 82.7 it is capped at 1. GoToEntity
		/// interacts as soon as the target is in range. OnCommand has a 35% chance to fire when
		/// lastMouseMode was not GoToEntity, and lastMouseMode is only written on frames that keep
		/// steering.
		/// </summary>
		void UpdateMouseMovement(ref Vector2 movement) {
			if (mouseMode == MouseModes.None) return;

			Vector2 target;
			if (mouseMode == MouseModes.GoToEntity) {
				target = mouseTargetEntity.Position;
                if (lastMouseMode != MouseModes.GoToEntity && OnCommand != null && GameMath.Random.NextFloat() < 0.35f) OnCommand();
			} else target = mouseTarget;
			Vector2 dif = target - Position;

			float maxLen = Stage.Level.TileSize.X * 0.25f;
			if (mouseMode == MouseModes.GoToEntity && GameGlobals.CheckInteraction(mouseTargetEntity, this)) {
				Interact(mouseTargetEntity);
				mouseMode = MouseModes.None;
				return;
			}
			if (dif.Length() <= maxLen) {
				mouseMode = MouseModes.None;
				return;
			}

			movement += GameMath.VectorSetLength(dif, Math.Min(1, (dif.Length() - maxLen) * 0.015f));
			lastMouseMode = mouseMode;
		}
	}
}
