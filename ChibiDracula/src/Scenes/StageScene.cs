/*
 * Builds the render scene for a Stage. It sets up positional sound and shadow edges from collision
 * rectangles and doors. It then creates a camera, lights, one item per entity chosen by type,
 * patrol paths, view cones, balloons and particle emitters from a "Particles" layer. Shared smoke,
 * noise and stun particle systems burst in response to player events and stage messages. Door
 * shadows are added here and removed when the door changes state. Dispose releases the sound
 * manager.
 */
using System.Collections.Generic;
using ChibiDracula.Items.Game;
using ChibiDracula.Logic;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Logic.Stage.Behaviors;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using static ChibiDracula.Meshes.ShadowMesh;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Game;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Particles;
using Quasar.Shaders;
using Quasar.Textures;
using Quasar.Xml.Tiled;

namespace ChibiDracula.Scenes {
	internal class StageScene : Scene {
		private SoundManager soundMan;
		private Stage stage;

		public SoundManager SoundManager {
			get {
				return soundMan;
			}
		}
		private GameCamera gameCamera;

		public GameCamera GameCamera {
			get {
				return gameCamera;
			}
		}
		private ParticleSystem noiseParticles;
		private ParticleSystem smokeParticles;
		private ParticleSystem stunParticles;

		/// <summary>
		/// Every ViewConeItem is handed this same list object, not a copy, so edges added or
		/// removed later are in the list those cones were given.
		/// </summary>
		private List<Edge> shadowEdgeList;
		public List<Edge> ShadowEdgeList {
			get { return shadowEdgeList; }
		}

		/// <summary>
		/// The four edges trace the rectangle's outline. For corners (0,0) and (16,32) this gives
		/// (0,32)→(0,0), (0,0)→(16,0), (16,0)→(16,32) and (16,32)→(0,32).
		/// </summary>
		private void addShadow(Vector2 lowerLeft, Vector2 upperRight) {
			shadowEdgeList.Add(new Edge(new Vector2(lowerLeft.X, upperRight.Y), lowerLeft));
			shadowEdgeList.Add(new Edge(lowerLeft, new Vector2(upperRight.X, lowerLeft.Y)));
			shadowEdgeList.Add(new Edge(new Vector2(upperRight.X, lowerLeft.Y), upperRight));
			shadowEdgeList.Add(new Edge(upperRight, new Vector2(lowerLeft.X, upperRight.Y)));
		}

		/// <summary>
		/// List.Remove matches by Equals and removes only the first match. An edge that matches
		/// nothing is left as is, without error.
		/// </summary>
		private void removeShadow(Vector2 lowerLeft, Vector2 upperRight) {
			shadowEdgeList.Remove(new Edge(new Vector2(lowerLeft.X, upperRight.Y), lowerLeft));
			shadowEdgeList.Remove(new Edge(lowerLeft, new Vector2(upperRight.X, lowerLeft.Y)));
			shadowEdgeList.Remove(new Edge(new Vector2(upperRight.X, lowerLeft.Y), upperRight));
			shadowEdgeList.Remove(new Edge(upperRight, new Vector2(lowerLeft.X, upperRight.Y)));
		}

		public StageScene(Stage stage) {
			soundMan = new SoundManager();
			// These values work out to 512 for the outer radius and 128 for the inner radius.
			soundMan.OuterRadius = 32 * 16;
			soundMan.InnerRadius = 8 * 16;
			Quasar.Behaviors.PositionalAudioBehavior.PanDistanceScale = 40 * 16;
			soundMan.AddSoundsFromDefinition("Sounds/EntitySounds");

			shadowEdgeList = new List<Edge>();
			this.stage = stage;
			ShapeLayer collisionLayer = stage.Level.GetLayer("Collision") as ShapeLayer;
			if(collisionLayer != null) {
				foreach(Shape shape in collisionLayer.Shapes) {
					// Shapes named "Viewable" cast no shadow.
					if(shape.Name == "Viewable")
						continue;
					// Collision shapes are read as a corner position plus a size. Doors, further
					// down, use a center position instead.
					addShadow(shape.Position.ToVector2(),shape.Position.ToVector2() + shape.Size.ToVector2());
				}
			}
			gameCamera = new ChibiDracula.Items.Game.GameCamera(stage);
			this.Camera = gameCamera;
			stage.Player.GameCamera = gameCamera;
			Quasar.Elements.Light mainLight = new Quasar.Elements.Light(new Vector3(0.2f));
			mainLight.Transform.Translation = new Vector3(stage.Level.Size.X * 0.5f,0,20000);
			this.addLight(mainLight);
			Add(mainLight);
			AmbientLight = new Vector3(0.8f);
			LevelItem levelItem = new LevelItem(stage.Level);
			Add(levelItem);
			{
				float viewConeOffset = 0;
				// Each entity gets only the item for the first type test it passes, so a type
				// tested earlier wins over any base type tested later. An entity matching none of
				// them gets no item, though it can still get NPC extras below.
				foreach(Entity entity in stage.Entities) {
					EntityItem entityItem = null;
					if(entity is Enemy)
						entityItem = new EnemyItem(entity as Enemy,this);
					else if(entity is PickableEntity) {
						entityItem = new PickableItem(entity as PickableEntity,this);
					}
					else if(entity is Victim)
						entityItem = new VictimItem(entity as Victim,this);
					else if(entity is TrapDoor)
						entityItem = new TrapDoorItem(entity as TrapDoor,this);
					else if(entity is ExitHideout) {
						entityItem = new ExitItem(entity as ExitHideout,this);
						ExitParticlesItem exitParticlesItem = new ExitParticlesItem(entity as ExitHideout,this);
						exitParticlesItem.setLayer("Ceiling");
						Add(exitParticlesItem);
					}
					else if(entity is Hideout) {
						entityItem = new HideoutItem(entity as Hideout,this);
					}
					else if(entity is Sign) {
						entityItem = new SignItem(entity as Sign,this);
					}
					else if(entity is Door) {
						Door door = entity as Door;
						addShadow(door.Position - door.Size * 0.5f,door.Position + door.Size * 0.5f);
						door.OnStateChange += OnDoorOpen;
						entityItem = new DoorItem(entity as Door,this);
					}
					else if(entity is Cat) {
						entityItem = new CatItem(entity as Cat,this);
					}
					else if(entity is Clock) {
						entityItem = new ClockItem(entity as Clock,this);
					}
					else if(entity is Player) {
						entityItem = new PlayerItem(entity as Player,this);
						// The sound listener follows the player item's transform.
						SoundManager.Listener = entityItem.Transform;
					}
					else if(entity is StunArea) {
						entityItem = new StunAreaItem(entity as StunArea,this);
					}

					if(entity is Enemy || entity is Victim) {
						PatrolBehavior pb = (entity as NPCEntity).GetBehavior<PatrolBehavior>();
						// Random patrol paths are not drawn.
						if(pb != null && !(pb is RandomPatrolBehavior)) {
							PatrolPathItem pathItem = new PatrolPathItem(entity as NPCEntity,pb);
							pathItem.setLayer("Ground");
							Add(pathItem);
						}
					}
					if(entity is NPCEntity) {
						NPCEntity npcEntity = entity as NPCEntity;
						// Sleeping NPCs get no view cone. viewConeOffset counts 0, 1, 2 and so on
						// across the cones that are created.
						if(!npcEntity.IsSleeping) {
							ViewConeItem viewConeItem = new ViewConeItem(npcEntity,this.ShadowEdgeList,viewConeOffset);
							viewConeOffset += 1;
							viewConeItem.setLayer("ViewCones");
							Add(viewConeItem);
						}
						StateBalloonItem balloonItem = new StateBalloonItem(entity as NPCEntity);
						balloonItem.setLayer("Ceiling");
						Add(balloonItem);
					}
					if(entityItem != null)
						Add(entityItem);
				}
				foreach(Layer layer in stage.Level.Layers) {
					ShapeLayer slayer = layer as ShapeLayer;
					if(slayer != null) {
						if(slayer.Name == "Particles") {
							foreach(Shape shape in slayer.Shapes) {
								ParticleSystem ps = ParticleSystem.Load(shape.Name);
								ps.setLayer("Ceiling");
								// Each emitter is centered on its shape and raised 210 on Z.
								ps.Transform.Translation = GameGlobals.WorldPosition(shape.Position + shape.Size * 0.5f);
								ps.Transform.Translation += new Vector3(0,0,210);
								Add(ps);
							}
						}
					}

				}
				Add(new DecoyItem(stage.Decoy,this));
				Add(this.Camera);
				DeathSpotItem deathSpotItem = new DeathSpotItem(stage.Player);
				deathSpotItem.setLayer("Ceiling");
				Add(deathSpotItem);
				{
					// Only "NoiseSource" messages are acted on, through a noise burst.
					stage.MessageManager.OnAddMessage += MessageList_OnAddMessage;
					noiseParticles = ParticleSystem.Load("Noise");
					noiseParticles.setLayer("Ceiling");
					Add(noiseParticles);
					smokeParticles = ParticleSystem.Load("SmokeHide");
					smokeParticles.Transform.Translation = new Vector3(0,0,100);
					smokeParticles.setLayer("Ceiling");
					Add(smokeParticles);
					// Only the noise particles are given the stage timer.
					noiseParticles.Timer = stage.Timer;
					stunParticles = ParticleSystem.Load("Stun");
					stunParticles.setLayer("Ceiling");
					Add(stunParticles);

					CursorItem cursorItem = new CursorItem(stage);
					cursorItem.setLayer("Ceiling");
					Add(cursorItem);

					stage.Player.OnPowerUpActivate += Player_OnPowerUpActivate;
					stage.Player.OnHide += Player_OnHide;
					stage.Player.OnUnhide += Player_OnUnhide;

					BaseGame.Instance.Jukebox.StartSonglist(stage.Parameters.Level.World.Id);
				}
			}
		}

		private void Player_OnPowerUpActivate(Player obj) {
			if(obj.PowerUp == PowerUp.Stun) {
				stunParticles.Burst(obj.WorldPosition);
			}
		}

		/// <summary>
		/// This runs on every door state change and removes the edges added at construction. A
		/// later call finds nothing to remove.
		/// </summary>
		private void OnDoorOpen(Entity obj) {
			removeShadow(obj.Position - obj.Size * 0.5f,obj.Position + obj.Size * 0.5f);
		}

		private void Player_OnUnhide() {
			// The burst sits half the player's height above its position.
			smokeParticles.Burst(GameMath.ToVector3(stage.Player.Position + new Vector2(0,stage.Player.Size.Y * 0.5f)));
		}

		private void Player_OnHide(Hideout hideout,Vector2 position) {
			smokeParticles.Burst(GameMath.ToVector3(position + new Vector2(0,stage.Player.Size.Y * 0.5f)));
		}

		private void MessageList_OnAddMessage(Message obj) {
			switch(obj.ID) {
				case "NoiseSource":
					noiseParticles.Burst(GameGlobals.WorldPosition(obj.Position) + Vector3.UnitZ * 300);
					break;
			}
		}

		public override void Update() {
			base.Update();
		}

		public override void Render() {
			base.Render();
		}
		/// <summary>
		/// The null check means a second call skips the sound manager.
		/// </summary>
		public override void Dispose() {
			stage = null;
			if(soundMan != null) {
				soundMan.Dispose();
				soundMan = null;
			}
			base.Dispose();
		}
	}
}
