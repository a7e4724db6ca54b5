/*
 * Runs one playable level: it loads the Tiled map, builds a zero-gravity Farseer world with border
 * edges and collision rectangles, creates entities from shape layers, and tracks victims, coins,
 * trap doors, the player and a decoy. A small state machine, driven by StartGame, Pause, Resume,
 * ShowSign, HideMessage, player death and CheckEndLevel, decides whether Update runs entities and
 * steps physics. Threat is reset to None on each playing update and can only be raised through its
 * setter. The two raycast helpers pass their options and results to their Farseer callbacks
 * through private fields set just before each cast.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Xml.Tiled;
using ChibiDracula.Logic.Path;
using System;
using Quasar.GameUtils.Logic.Mode;

namespace ChibiDracula.Logic.Stage
{
    internal class Stage : IStage, IDisposable
    {
        /// <summary>
        /// Delay, in stage timer units, between the player's death and the stage switching to
        /// Finished.
        /// </summary>
        private const int FINISH_TIME = 3000;

        private StageState state;
        public StageState StageState
        {
            get { return state; }
        }

        public bool IsInPlayableState
        {
            get { return state == StageState.Playing; }
        }

        private Timer stageTimer = new Timer();
        public Timer Timer
        {
            get { return stageTimer; }
        }

        public event Action<Stage> OnGameFinished;
        public event Action<Stage> OnShowImageMessage;
        public event Action<Stage> OnPause;
        public event Action<Stage> OnThreatChange;

        private Player player;
        public Player Player
        {
            get { return player; }
        }

        private bool playerDetected;
        public bool PlayerDetected
        {
            get { return playerDetected; }
        }

        private bool wonLevel;
        public bool WonLevel
        {
            get { return wonLevel; }
        }

        private List<Entity> entities;

        public List<Entity> Entities
        {
            get { return entities; }
        }

        private TiledLevel level;

        public TiledLevel Level
        {
            get { return level; }
        }

        private LevelPaths paths;

        public LevelPaths Paths
        {
            get { return paths; }
        }

        private World world;

        public World World
        {
            get { return world; }
        }

        private Body worldBody;
        private bool sortEntityList = true;

        private MessageManager messageList;
        public MessageManager MessageManager
        {
            get { return messageList; }
        }

        private ThreatState threatState;

        public ThreatState Threat
        {
            get { return threatState; }
            // Only increases are stored and announced, so within one update the highest value
            // assigned wins; UpdateElements is what lowers it, by writing the field directly.
            set
            {
                if (value > threatState)
                {
                    threatState = value;
                    if (OnThreatChange != null)
                    {
                        OnThreatChange(this);
                    }
                }
            }
        }

        private List<TrapDoor> trapDoorList;

        public int TrapDoorCount
        {
            get { return trapDoorList.Count; }
        }

        /// <summary>
        /// Returns the first other trap door in the sorted list that shares trap's Tag, or null
        /// when none matches; trap's Tag is read for each element, so trap must be non-null when
        /// the list is non-empty.
        /// </summary>
        public TrapDoor GetNextTrapDoor(TrapDoor trap)
        {
            foreach (TrapDoor td in trapDoorList)
            {
                if (td != trap && trap.Tag == td.Tag)
                {
                    return td;
                }
            }

            return null;
        }

        private int aliveVictims;

        public int AliveVictims
        {
            get { return aliveVictims; }
        }

        private int totalVictims;

        public int TotalVictims
        {
            get { return totalVictims; }
        }

        private long endTime;

        private Decoy decoy;

        public Decoy Decoy
        {
            get { return decoy; }
        }

        /// <summary>
        /// The level must be loaded before InitWorld, which reads its size and Collision layer, and
        /// the entity list must exist before layers are scanned; the decoy is appended after all
        /// map entities.
        /// </summary>
        public Stage(StageParameters parameters)
        {
            messageList = new MessageManager();
            // New messages mark the entity list for re-sorting on the next playing update.
            messageList.OnAddMessage += messageList_OnAddMessage;

            trapDoorList = new List<TrapDoor>();

            this.parameters = parameters;
            level = TiledLevel.Load(parameters.Level.File);

            paths = new LevelPaths(this);

            InitWorld();

            entities = new List<Entity>(20);

            // Every shape layer goes to the loader, which itself skips invisible layers and
            // disabled shapes.
            foreach (Layer l in level.Layers)
            {
                ShapeLayer sl = l as ShapeLayer;
                if (sl != null)
                {
                    loadEntitiesFromLayer(sl);
                }
            }

            decoy = new Decoy(this);
            entities.Add(decoy);
        }

        private void messageList_OnAddMessage(Message obj)
        {
            sortEntityList = true;
        }

        #region Game Flow

        /// <summary>
        /// Enters Playing from any state with a freshly reset, running timer.
        /// </summary>
        public void StartGame()
        {
            stageTimer.Reset();
            stageTimer.Resume();
            state = StageState.Playing;
        }

        /// <summary>
        /// Only a playing stage can pause; OnPause fires after the state has changed.
        /// </summary>
        public void Pause()
        {
            if (state != StageState.Playing)
            {
                return;
            }

            stageTimer.Pause();
            state = StageState.Paused;
            if (OnPause != null)
            {
                OnPause(this);
            }
        }

        /// <summary>
        /// Only undoes Pause; a stage showing a message must use HideMessage instead.
        /// </summary>
        public void Resume()
        {
            if (state != StageState.Paused)
            {
                return;
            }

            stageTimer.Resume();
            state = StageState.Playing;
        }

        private Sign sign;

        public Sign Sign
        {
            get { return sign; }
        }

        /// <summary>
        /// With no OnShowImageMessage handler attached the call does nothing; otherwise the sign is
        /// stored before the handler runs, so the handler can read it through Sign, and the stage
        /// then freezes in ShowingMessage.
        /// </summary>
        public void ShowSign(Sign sign)
        {
            if (state != StageState.Playing)
            {
                return;
            }

            if (OnShowImageMessage != null)
            {
                this.sign = sign;
                OnShowImageMessage(this);
                stageTimer.Pause();
                state = StageState.ShowingMessage;
            }
        }

        public void HideMessage()
        {
            if (state != StageState.ShowingMessage)
            {
                return;
            }

            stageTimer.Resume();
            state = StageState.Playing;
        }

        public bool IsPaused
        {
            get { return state == StageState.Paused; }
        }

        public bool IsFinished
        {
            get { return state == StageState.Finished; }
        }

        #endregion Game Flow

        #region Updating

        /// <summary>
        /// The timer is clocked with a fixed 0.035 on every call, whatever the state. Ending waits
        /// until FINISH_TIME has passed since the player died and then finishes; Playing runs
        /// entities and physics; ShowingMessage has no case and, like Paused and Finished, does
        /// nothing more.
        /// </summary>
        public void Update()
        {
            stageTimer.Clock(0.035f);

            switch (this.StageState)
            {
                case StageState.Ending:
                    if (stageTimer.TimeSince(endTime) > FINISH_TIME)
                    {
                        FinishStage();
                    }
                    break;
                case StageState.Playing:
                    UpdateElements();
                    break;
                case StageState.Finished:
                case StageState.Paused:
                    break;
            }
        }

        /// <summary>
        /// Messages update first, then threat drops to None so this update's entities can raise it
        /// afresh. The list is sorted only when flagged, at construction or after a new message.
        /// Entities must not be added to or removed from the list while the foreach runs, since
        /// List enumeration throws on modification. Physics then steps by the timer's last interval
        /// and forces are cleared.
        /// </summary>
        private void UpdateElements()
        {
            messageList.Update();

            threatState = ThreatState.None;

            if (sortEntityList)
            {
                entities.Sort();
                sortEntityList = false;
            }

            foreach (var e in entities)
            {
                e.Update();
            }

            world.Step(Timer.LastIntervalSeconds);
            world.ClearForces();
        }

        /// <summary>
        /// Reached from Update after the death delay or straight from CheckEndLevel; sets Finished
        /// from any state.
        /// </summary>
        public void FinishStage()
        {
            state = StageState.Finished;
            stageTimer.Pause();
            if (OnGameFinished != null)
            {
                OnGameFinished(this);
            }
        }

        #endregion Updating

        #region World management

        /// <summary>
        /// One static body owns all level geometry: four edges along the level bounds plus one
        /// rectangle per shape in the Collision layer.
        /// </summary>
        private void InitWorld()
        {
            world = new World(Vector2.Zero);

            worldBody = BodyFactory.CreateBody(world, Vector2.Zero, 0, null);
            worldBody.IgnoreGravity = true;
            worldBody.BodyType = BodyType.Static;
            worldBody.SleepingAllowed = false;
            worldBody.FixedRotation = true;

            Vector2 v1 = Vector2.Zero;
            Vector2 v2 = new Vector2(level.Size.X, 0);
            Vector2 v3 = new Vector2(level.Size.X, level.Size.Y);
            Vector2 v4 = new Vector2(0, level.Size.Y);

            FixtureFactory.AttachEdge(v1, v2, worldBody, this);
            FixtureFactory.AttachEdge(v2, v3, worldBody, this);
            FixtureFactory.AttachEdge(v3, v4, worldBody, this);
            FixtureFactory.AttachEdge(v4, v1, worldBody, this);

            ShapeLayer sl = level.GetLayer("Collision") as ShapeLayer;
            if (sl != null)
            {
                foreach (Shape s in sl.Shapes)
                {
                    // Shape positions are top-left corners, so each rectangle is centred at
                    // position plus half its size, e.g. a 32x16 shape at (100,40) is centred at
                    // (116,48).
                    Fixture f = FixtureFactory.AttachRectangle(s.Size.X, s.Size.Y, 1, new Vector2(s.Position.X + s.Size.X * 0.5f, s.Position.Y + s.Size.Y * 0.5f), worldBody, null);
                    // Shapes named Viewable go to Cat2, which view-only raycasts see through;
                    // every other collision shape is Cat1.
                    if (s.Name == "Viewable")
                    {
                        f.CollisionCategories = Category.Cat2;
                    }
                    else
                    {
                        f.CollisionCategories = Category.Cat1;
                    }
                }
            }
        }

        /// <summary>
        /// Shared between the public raycast methods and their callbacks; each cast sets them
        /// before calling world.RayCast.
        /// </summary>
        private bool raycastBlocked;
        private bool raycastViewOnly;
        private float raycastVal;

        /// <summary>
        /// Returning -1 makes Farseer ignore the fixture and keep casting, while 0 stops the ray at
        /// the first blocking hit. Cat3 fixtures never block, and Cat2 is skipped only for
        /// view-only casts.
        /// </summary>
        private float simpleRaycastFunc(Fixture f, Vector2 v1, Vector2 v2, float val)
        {
            if (f.CollisionCategories == Category.Cat3)
            {
                return -1;
            }

            if (raycastViewOnly)
            {
                if (f.CollisionCategories == Category.Cat2)
                {
                    return -1;
                }
            }

            raycastBlocked = true;
            return 0;
        }

        /// <summary>
        /// Returns true when nothing blocks the segment from startPos to endPos.
        /// </summary>
        public bool TryRaycast(Vector2 startPos, Vector2 endPos, bool viewOnly)
        {
            raycastViewOnly = viewOnly;
            raycastBlocked = false;
            world.RayCast(simpleRaycastFunc, startPos, endPos);
            return !raycastBlocked;
        }

        /// <summary>
        /// Returning the hit fraction clips the ray there, so later reports are nearer; the minimum
        /// is still kept because Farseer does not report fixtures in order of distance.
        /// </summary>
        private float closestRaycastFunc(Fixture f, Vector2 v1, Vector2 v2, float val)
        {
            if (f.CollisionCategories == Category.Cat3)
            {
                return -1;
            }

            if (raycastViewOnly)
            {
                if (f.CollisionCategories == Category.Cat2)
                {
                    return -1;
                }
            }

            if (val < raycastVal)
            {
                raycastVal = val;
            }

            return val;
        }

        /// <summary>
        /// Returns the fraction along startPos to endPos of the nearest blocking hit, e.g. 0.25 for
        /// a wall a quarter of the way along, or float.MaxValue when nothing blocks.
        /// </summary>
        public float TryRaycastCollide(Vector2 startPos, Vector2 endPos, bool viewOnly)
        {
            raycastVal = float.MaxValue;
            raycastViewOnly = viewOnly;

            world.RayCast(closestRaycastFunc, startPos, endPos);

            return raycastVal;
        }

        #endregion World management

        #region Aux Methods

        /// <summary>
        /// Returns the centre of the cell, e.g. with 32x32 tiles cell (2,3) maps to (80,112).
        /// </summary>
        public Vector2 CellToWorldPos(Int2 cell)
        {
            return new Vector2(cell.X * level.TileSize.X + level.TileSize.X * 0.5f, cell.Y * level.TileSize.Y + level.TileSize.Y * 0.5f);
        }

        /// <summary>
        /// Positions below zero or beyond level.Size give Int2(-1); others are truncated by tile
        /// size, e.g. x = 70 with 32-wide tiles gives column 2.
        /// </summary>
        public Int2 WorldPosToCell(Vector2 worldPos)
        {
            if (worldPos.X < Vector2.Zero.X || worldPos.Y < Vector2.Zero.Y)
            {
                return new Int2(-1);
            }
            else if (worldPos.X > level.Size.X || worldPos.Y > level.Size.Y)
            {
                return new Int2(-1);
            }

            return new Int2
            {
                X = (int)(worldPos.X / level.TileSize.X),
                Y = (int)(worldPos.Y / level.TileSize.Y)
            };
        }

        public void SetPlayerDetected()
        {
            playerDetected = true;
        }

        /// <summary>
        /// A win skips the Ending delay and finishes at once.
        /// </summary>
        public void CheckEndLevel()
        {
            if (aliveVictims <= 0)
            {
                wonLevel = true;
                FinishStage();
            }
        }

        #endregion Aux Methods

        /// <summary>
        /// Counts coins, collects trap doors, counts victims and subscribes to their state changes,
        /// and records the player, a later Player replacing an earlier one; every created entity,
        /// of any type, is added to the entity list.
        /// </summary>
        private void loadEntitiesFromLayer(ShapeLayer layer)
        {
            if (layer == null || !layer.Visible)
            {
                return;
            }

            foreach (var shape in layer.Shapes)
            {
                if (!shape.Enabled)
                {
                    continue;
                }

                var entity = EntityFactory.Create(this, layer, shape);

                if (entity != null)
                {
                    if (entity is PickableEntity)
                    {
                        var pe = entity as PickableEntity;
                        if (pe.Type == PickableType.Coin)
                        {
                            totalCoins++;
                        }
                    }
                    else if (entity is TrapDoor)
                    {
                        trapDoorList.Add(entity as TrapDoor);
                    }
                    else if (entity is Victim)
                    {
                        aliveVictims++;
                        totalVictims++;

                        var v = entity as Victim;
                        v.OnStateChange += OnVictimDie;
                    }
                    else if (entity is Player)
                    {
                        player = entity as Player;
                        player.OnDie += OnPlayerDie;
                    }

                    entities.Add(entity);
                }
            }

            // Sorted after each layer; this order decides which match GetNextTrapDoor returns
            // first.
            trapDoorList.Sort();
        }

        /// <summary>
        /// Starts the Ending countdown; Update finishes the stage once FINISH_TIME has passed since
        /// endTime.
        /// </summary>
        private void OnPlayerDie()
        {
            state = StageState.Ending;
            endTime = stageTimer.TotalTime;
        }

        /// <summary>
        /// Fires on every victim state change but counts only a change into Dead; the clamp keeps
        /// the count from going below zero.
        /// </summary>
        private void OnVictimDie(Entity ent)
        {
            NPCEntity npc = ent as NPCEntity;
            if (npc != null)
            {
                if (npc.State == NPCState.Dead)
                {
                    aliveVictims--;
                    if (aliveVictims < 0)
                    {
                        aliveVictims = 0;
                    }
                }
            }
        }

        private StageParameters parameters;

        public StageParameters Parameters
        {
            get { return parameters; }
        }

        private int totalCoins;

        public int TotalCoins
        {
            get
            {
                return totalCoins;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The finalizer runs the same Dispose as explicit callers.
        /// </summary>
        ~Stage()
        {
            Dispose();
        }

        /// <summary>
        /// Drops the timer reference and marks the stage Finished; no physics world or entities are
        /// released here.
        /// </summary>
        public void Dispose()
        {
            stageTimer = null;
            state = StageState.Finished;
        }

        #endregion IDisposable Members
    }
}
