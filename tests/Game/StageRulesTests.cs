// The rules that a level's play rests on, on the game's own classes: shipped maps loaded
// into a Stage in this process and stepped frame by frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChibiDracula.Logic.Mode.Campaign;
using ChibiDracula.Logic.Path;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Logic.Stage.Behaviors;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using ChibiDracula.Meshes;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Storage;
using Quasar.Global;
using Quasar.Global.Vertex;
using Xunit;
using static Tests.MeshBuffers;

namespace Tests.Game
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another. The tests here share static state:
    /// Timer.DefaultTimer, CampaignPersistentGameData.Instance and GameManager.
    /// </summary>
    [Collection("Campaign statics")]
    public class StageRulesTests
    {
        /// <summary>TileMaps/W_L, playing.</summary>
        static Stage Load(int world, int level)
        {
            // World and level numbers are 1-based here and turned into 0-based indices.
            var stage = new Stage(new StageParameters { PlayerIndex = PlayerIndex.One, Level = WorldDefinitionManager.GetWorld(world - 1).Levels[level - 1] });
            stage.StartGame();
            return stage;
        }

        /// <summary>Frames of 1/60 s: the engine's clock, then the stage.</summary>
        static void Run(Stage stage, int ms)
        {
            // The multiplication comes first, so integer division keeps short runs: 50 ms gives 3
            // frames, 2900 ms gives 174 and 8100 ms gives 486.
            for (int i = 0; i < ms * 60 / 1000; i++)
            {
                // The shared timer is clocked before each update so that timed behaviours in the
                // stage see each frame pass.
                Timer.DefaultTimer.Clock();
                stage.Update();
            }
        }

        /// <summary>
        /// A null filter takes the first entity of the type. First throws when nothing matches, so
        /// a map without the entity fails loudly.
        /// </summary>
        static T One<T>(Stage stage, Func<T, bool> where = null) => stage.Entities.OfType<T>().First(where ?? (_ => true));
        /// <summary>
        /// Tests often take the pickable from another freshly loaded level and give it to the
        /// player on the stage they are testing.
        /// </summary>
        static PickableEntity Power(Stage stage, PowerUp p) => One<PickableEntity>(stage, e => e.PowerUp == p);
        /// <summary>
        /// Gives the centre of a tile: Tile(8, 6) is (8 × 64 + 32, 6 × 64 + 32) = (544, 416).
        /// </summary>
        static Vector2 Tile(int x, int y) => new Vector2(x * 64 + 32, y * 64 + 32);

        [Fact]
        public void TileCastsStopAtWallsViewCastsSeeOverViewableOnesAndAStarGoesAround()
        {
            var paths = Load(1, 1).Paths; // a wall at x = 6, rows 1 to 4
            // The last argument chooses a view cast (true) or a tile cast (false). Both are
            // stopped by a plain wall.
            Assert.False(paths.TryTileCast(new Int2(5, 2), new Int2(7, 2), false));
            Assert.False(paths.TryTileCast(new Int2(5, 2), new Int2(7, 2), true));
            // This line passes below the wall, which ends at row 4.
            Assert.True(paths.TryTileCast(new Int2(2, 5), new Int2(9, 6), false));
            var viewable = Load(1, 6).Paths; // a Viewable wall at x = 6, rows 1 to 3
            Assert.False(viewable.TryTileCast(new Int2(5, 2), new Int2(7, 2), false));
            // Only the view cast crosses the Viewable wall; the tile cast at 178 is still stopped.
            Assert.True(viewable.TryTileCast(new Int2(5, 2), new Int2(7, 2), true));

            var path = paths.GetPath(new Int2(5, 2), new Int2(7, 2));
            Assert.Equal(new Int2(7, 2), path.Last());
            // The path reaches row 5 or lower, so it goes round the bottom of the wall.
            Assert.Contains(path, c => c.Y >= 5);
            // Each step of the path is a clear tile cast, so nothing on the path cuts through a
            // wall.
            for (int i = 1; i < path.Count; i++) Assert.True(paths.TryTileCast(path[i - 1], path[i], false));
            // The path includes its start, and its last step enters the blocked goal from the free
            // tile (5, 3).
            Assert.Equal(new[] { new Int2(5, 2), new Int2(5, 3), new Int2(6, 3) }, paths.GetPath(new Int2(5, 2), new Int2(6, 3))); // a blocked goal is reached, not through the wall
        }

        [Fact]
        public void AGuardPatrolsSeesChasesTiresAndGivesUp()
        {
            var stage = Load(1, 2);
            var guard = One<PatrolEnemy>(stage); // patrols (11,6) to (8,6) and back, 4 tiles of sight
            // One second in, the guard is still walking left from (11, 6).
            Run(stage, 1000);
            Assert.Equal(NPCState.Patrolling, guard.State);
            Assert.True(guard.Position.X < Tile(11, 6).X);
            Run(stage, 2000);
            Assert.Equal(NPCState.PatrolWait, guard.State);
            // After three seconds it waits exactly on the centre of its end tile.
            Assert.Equal(Tile(8, 6), guard.Position);

            // In its cone, then kept in sight and out of reach until it tires, then out of sight.
            var spots = new[] { Tile(11, 6), Tile(8, 4) };
            // k switches between the two spots.
            int k = 0;
            stage.Player.Position = spots[k];
            var seen = new List<NPCState>();
            // 240 steps of 50 ms, twelve seconds in all.
            for (int t = 0; t < 12000; t += 50)
            {
                // When a chasing guard comes within 100 units, the player jumps to the other spot
                // (k ^= 1 flips 0 and 1). This keeps the player in sight but never caught.
                if (guard.State == NPCState.Chase && Vector2.Distance(guard.Position, stage.Player.Position) < 100) stage.Player.Position = spots[k ^= 1];
                // Once the guard is tired, the player is moved far off to (2, 2), out of sight.
                if (guard.State == NPCState.ChaseTired) stage.Player.Position = Tile(2, 2);
                Run(stage, 50);
                // Only changes of state are recorded, so seen is the sequence of distinct states.
                if (seen.LastOrDefault() != guard.State) seen.Add(guard.State);
            }
            Assert.Equal(new[] { NPCState.Alert, NPCState.Chase, NPCState.ChaseTired, NPCState.Alert }, seen.Take(4));
            Assert.Contains(guard.State, new[] { NPCState.Patrolling, NPCState.PatrolWait }); // gave up
            // The detected flag stays set after the guard gives up.
            Assert.True(stage.PlayerDetected);
            Assert.True(stage.Player.IsAlive);
        }

        [Fact]
        public void TouchingAGuardKillsUnlessItIsTiredAndTheLevelIsLostThreeSecondsLater()
        {
            var stage = Load(1, 2);
            var guard = One<PatrolEnemy>(stage);
            guard.State = NPCState.ChaseTired;
            // 50 is less than 32 + 22.4 = 54.4.
            stage.Player.Position = guard.Position + new Vector2(50, 0); // the circles overlap: radii 32 and 22.4
            // Calling the guard's Update alone is enough for the touch check, with no stage frame.
            guard.Update();
            Assert.True(stage.Player.IsAlive);
            guard.State = NPCState.Patrolling;
            guard.Update();
            Assert.False(stage.Player.IsAlive);
            Assert.Equal(StageState.Ending, stage.StageState);
            // 2900 ms (174 frames) is not enough; 200 ms more makes 186 frames, 3100 ms, and the
            // stage finishes.
            Run(stage, 2900);
            Assert.Equal(StageState.Ending, stage.StageState);
            Run(stage, 200);
            Assert.True(stage.IsFinished);
            Assert.False(stage.WonLevel);
        }

        [Fact]
        public void NoiseCarriesEightTilesAndCharmSilencesIt()
        {
            var stage = Load(1, 2);
            var guard = One<PatrolEnemy>(stage); // at (11,6)
            // Nine tiles is 576 units, beyond eight tiles (512).
            stage.MessageManager.AddMessage("NoiseTarget", Tile(2, 6), 3); // 9 tiles away
            Run(stage, 100);
            Assert.NotEqual(NPCState.Alert, guard.State);
            // Seven tiles (448 units) is within range.
            stage.MessageManager.AddMessage("NoiseTarget", Tile(4, 6), 3); // 7 tiles away
            Run(stage, 100);
            Assert.Equal(NPCState.Alert, guard.State);
            // Hearing the noise switches the guard's current behaviour.
            Assert.IsType<NoisePatrolBehavior>(guard.RuleSet.Current);

            stage = Load(1, 1);
            var victim = One<Victim>(stage);
            int noises = 0;
            victim.OnMakeNoise += _ => noises++;
            // The charm is taken from level 1-3's map and picked up on this stage.
            stage.Player.Pick(Power(Load(1, 3), PowerUp.Charm));
            stage.Player.UsePowerUp();
            victim.MakeNoise();
            Assert.Equal(0, noises);
            // 8100 ms covers the 8000 ms the charm lasts.
            Run(stage, 8100);
            victim.MakeNoise();
            Assert.Equal(1, noises);
        }

        [Fact]
        public void ATouchedCatAClockAndAVictimThatSeesThePlayerMakeNoise()
        {
            var stage = Load(2, 1);
            var cat = One<Cat>(stage);
            int meows = 0;
            cat.OnMakeNoise += _ => meows++;
            // The player is placed one tile left of the cat, close enough to touch it.
            stage.Player.Position = cat.Position - new Vector2(64, 0);
            Run(stage, 2000);
            Assert.Equal(1, meows);
            Run(stage, 1100); // once every 3 s while touched
            Assert.Equal(2, meows);

            stage = Load(1, 7);
            int bells = 0;
            One<Clock>(stage).OnMakeNoise += _ => bells++;
            // No bell at 7900 ms, one by 8100 ms.
            Run(stage, 7900);
            Assert.Equal(0, bells);
            Run(stage, 200);
            Assert.Equal(1, bells);

            stage = Load(1, 3);
            var victim = One<RotateViewVictim>(stage); // faces down first
            int shouts = 0;
            victim.OnMakeNoise += _ => shouts++;
            // Two tiles below the victim, inside the view it shows first.
            stage.Player.Position = victim.Position + new Vector2(0, 128);
            Run(stage, 1500);
            Assert.Equal(1, shouts);
            Assert.True(stage.PlayerDetected);
        }

        [Fact]
        public void DoorsOpenAndALockedOneTakesAKey()
        {
            var stage = Load(1, 2);
            var door = One<Door>(stage);
            Assert.True(door.IsAvailable);
            door.Interact();
            Assert.Equal(DoorState.Open, door.State);
            // The open door is disabled and its tile becomes walkable.
            Assert.False(door.IsEnabled);
            Assert.True(stage.Paths.TileValidAndEmpty(stage.WorldPosToCell(door.Position), SearchParameters.Walkable));

            stage = Load(1, 3);
            var locked = One<Door>(stage);
            Assert.False(locked.IsAvailable);
            Assert.False(stage.Paths.TileValidAndEmpty(stage.WorldPosToCell(locked.Position), SearchParameters.Walkable)); // guards go round it
            // Interacting with the locked door directly leaves it locked; only the player's
            // Interact with a key opens it.
            locked.Interact();
            Assert.Equal(DoorState.Locked, locked.State);
            // Pick returns true when the key is taken.
            Assert.True(stage.Player.Pick(One<PickableEntity>(stage, p => p.Type == PickableType.Key)));
            Assert.True(locked.IsAvailable);
            stage.Player.Interact(locked);
            Assert.Equal(DoorState.Open, locked.State);
            // Opening the door spends the key.
            Assert.Equal(0, stage.Player.Keys);
        }

        [Fact]
        public void HideoutsLetThePlayerOutAtTheirExitAndTrapDoorsHideItInTheOtherOfTheirTag()
        {
            var stage = Load(1, 1);
            var at = new Vector2(320, 320);
            // Direction indices 0 to 3 put the exit one tile right, down, left and up, with y
            // growing downward.
            Assert.Equal(new[] { new Vector2(384, 320), new Vector2(320, 384), new Vector2(256, 320), new Vector2(320, 256) },
                Enumerable.Range(0, 4).Select(d => new Hideout(stage, at, new Vector2(64), "Barrel", d, false).ExitPosition));
            var hideout = One<Hideout>(stage, h => !(h is ExitHideout)); // exit 1: below it
            stage.Player.Interact(hideout);
            Assert.Equal(PlayerState.Hidden, stage.Player.State);
            Assert.Equal(HideoutState.Full, hideout.State);
            // At 300 ms the player cannot leave yet; at 600 ms they can.
            Run(stage, 300);
            stage.Player.Interact(hideout); // too soon after hiding
            Assert.Equal(PlayerState.Hidden, stage.Player.State);
            Run(stage, 300);
            stage.Player.Interact(hideout);
            Assert.Equal(PlayerState.Standard, stage.Player.State);
            // Exit 1 puts the player one tile below the hideout.
            Assert.Equal(hideout.Position + new Vector2(0, 64), stage.Player.Position);

            stage = Load(1, 5);
            var doors = stage.Entities.OfType<TrapDoor>().ToList();
            // Trap doors are paired in entity order: the next one after doors[0] is doors[1].
            Assert.Same(doors[1], stage.GetNextTrapDoor(doors[0]));
            // The door's own Interact does nothing when the player is not standing on it.
            doors[0].Interact(); // the player is not on it
            Assert.Equal(PlayerState.Standard, stage.Player.State);
            stage.Player.Position = doors[0].Position;
            stage.Player.Interact(doors[0]);
            // The player ends up hidden in the other door, not the one they used.
            Assert.Same(doors[1], stage.Player.Hideout);
            Assert.Equal(HideoutState.Full, doors[1].State);
            Run(stage, 600);
            stage.Player.Interact(doors[1]);
            Assert.Equal(PlayerState.Standard, stage.Player.State);
            // Leaving a trap door puts the player on the door itself, with no exit offset.
            Assert.Equal(doors[1].Position, stage.Player.Position);
        }

        [Fact]
        public void PowerUpsLastTheirTimeTheDecoySoundsAfterFourSecondsAndThePickableReturnsAfterTen()
        {
            var stage = Load(1, 5);
            var pickable = Power(stage, PowerUp.Decoy);
            stage.Player.Position = pickable.Position;
            // Standing on the pickable for 6 frames picks it up.
            Run(stage, 100);
            Assert.Equal(PowerUp.Decoy, stage.Player.PowerUp);
            stage.Player.Position = Tile(2, 2);
            int noises = 0;
            stage.Decoy.OnMakeNoise += _ => noises++;
            stage.Player.UsePowerUp();
            Assert.Equal(PowerUp.None, stage.Player.PowerUp);
            // The decoy is dropped where the player stands when it is used.
            Assert.Equal(stage.Player.Position, stage.Decoy.Position);
            // No noise at 3900 ms (234 frames), one by 4100 ms.
            Run(stage, 3900);
            Assert.Equal(0, noises);
            Run(stage, 200);
            Assert.Equal(1, noises);
            Assert.False(pickable.IsAlive);
            Run(stage, 6000);
            // About 10.2 s after the pickup, the pickable is back.
            Assert.True(pickable.IsAlive);

            stage.Player.Pick(Power(Load(1, 4), PowerUp.Cloak));
            stage.Player.UsePowerUp();
            Assert.Equal(6000, stage.Player.CloakTimeLeft);
            stage.Player.Pick(Power(Load(1, 3), PowerUp.Charm));
            stage.Player.UsePowerUp();
            Assert.Equal(8000, stage.Player.CharmTimeLeft);
            // Cloak and charm run at the same time. After 6100 ms the cloak is done and the charm
            // has about 8000 − 6100 = 1900 ms left; the range allows for frame rounding.
            Run(stage, 6100);
            Assert.Equal(0, stage.Player.CloakTimeLeft);
            Assert.InRange(stage.Player.CharmTimeLeft, 1800, 2000);
        }

        [Fact]
        public void StunsThePowerUpStunsGuardsWithinSixTilesForSevenSecondsStunAreasAndShotsThePlayer()
        {
            var stage = Load(1, 2);
            var guard = One<PatrolEnemy>(stage); // waits at (11,6) for 3 s
            stage.Player.Pick(Power(Load(1, 6), PowerUp.Stun));
            // At seven tiles the power-up is out of its six-tile range.
            stage.Player.Position = Tile(4, 6); // 7 tiles away
            stage.Player.UsePowerUp();
            Run(stage, 100);
            Assert.NotEqual(NPCState.ChaseTired, guard.State);
            // A Stun message five tiles away is within range.
            stage.MessageManager.AddMessage("Stun", Tile(6, 6)); // 5 tiles away
            Run(stage, 100);
            Assert.Equal(NPCState.ChaseTired, guard.State);
            Assert.IsType<StunBehavior>(guard.RuleSet.Current);
            // 6900 ms in, the guard is still stunned; by 7200 ms the stun behaviour has ended,
            // which brackets seven seconds.
            Run(stage, 6800);
            Assert.IsType<StunBehavior>(guard.RuleSet.Current);
            Run(stage, 300);
            Assert.IsNotType<StunBehavior>(guard.RuleSet.Current);

            stage = Load(1, 6);
            var area = One<StunArea>(stage);
            stage.Player.Position = area.Position;
            Run(stage, 100);
            // Standing on the area sets IsHolyStun.
            Assert.True(stage.Player.IsHolyStun);
            stage.Player.Position = Tile(2, 2);
            // 1300 ms after leaving the area the player is stunned, and 300 ms later no longer.
            Run(stage, 1300);
            Assert.True(stage.Player.IsStunned);
            Run(stage, 300);
            Assert.False(stage.Player.IsStunned);
            stage.Player.Hide(One<ExitHideout>(stage)); // a hidden player is not stunned
            stage.Player.Stun();
            Assert.False(stage.Player.IsStunned);
        }

        [Fact]
        public void AViewConeSpansJustItsAngleAndItsShadowsFollowTheEdges()
        {
            var cone = new LightMesh(12) { Angle = MathHelper.PiOver2 };
            cone.Render(new Transform());
            var at = Buffer<VertexPositionColorUV>(cone, "verticesBuffer").Select(v => Math.Atan2(v.Position.Y, v.Position.X)).ToArray();
            var triangles = Buffer<short>(cone, "indicesBuffer").Chunk(3).Take(cone.PrimitiveCount).ToList();
            // Index 0 is left out of each triangle. The other vertices differ in angle by at most
            // a twelfth of the cone's angle, π/24 ≈ 0.131 rad, plus a small tolerance.
            Assert.All(triangles, t => Assert.InRange(t.Where(i => i > 0).Max(i => at[i]) - t.Where(i => i > 0).Min(i => at[i]), 0, MathHelper.PiOver2 / 12 + 0.001));
            // The widest vertex lies at half the cone's angle, to three decimal places.
            Assert.Equal(MathHelper.PiOver4, triangles.SelectMany(t => t).Where(i => i > 0).Max(i => at[i]), 3);

            var shadow = new ShadowMesh();
            // Builds a 10-unit box from x to x + 10, between y −10 and 10.
            void Box(float x) // as StageScene adds a wall's edges
            {
                shadow.AddEdge(new Vector2(x, 10), new Vector2(x, -10));
                shadow.AddEdge(new Vector2(x, -10), new Vector2(x + 10, -10));
                shadow.AddEdge(new Vector2(x + 10, -10), new Vector2(x + 10, 10));
                shadow.AddEdge(new Vector2(x + 10, 10), new Vector2(x, 10));
            }
            Box(20);
            shadow.Render(new Transform());
            // A box at x 20 to 30 casts some shadow.
            Assert.True(shadow.PrimitiveCount > 0);
            shadow.ClearEdges();
            Box(-30); // as many edges, elsewhere
            shadow.Render(new Transform());
            // Every vertex in use is at negative x, so no vertex from the first box survived
            // ClearEdges.
            Assert.All(Buffer<VertexPositionColor>(shadow, "verticesBuffer").Take(shadow.PrimitiveCount * 2), v => Assert.True(v.Position.X < 0));
            shadow.ClearEdges();
            shadow.Render(new Transform());
            // With no edges there are no primitives.
            Assert.Equal(0, shadow.PrimitiveCount);
        }

        [Fact]
        public void StarsCountVictoryAllCoinsAndNeverBeingDetected()
        {
            // Each run saves into a fresh temporary folder, so saves from earlier runs cannot
            // affect the stars.
            XNAStorageManager.Init(Path.Combine(Path.GetTempPath(), "stage-rules-" + Guid.NewGuid()));
            GameManager.SetSetup(new CampaignGameSetup(PlayerIndex.One));
            GameManager.StartGame();
            // The finally block clears GameManager so later tests in the collection start without
            // this campaign setup.
            try
            {
                // Each call resets the shared game parameters, chooses a level of world 1, then
                // loads and starts a fresh round before running act.
                CampaignGameData Play(int level, Action<Stage> act)
                {
                    var persistent = CampaignPersistentGameData.Instance;
                    persistent.InitGameParameters();
                    persistent.GameParameters.Level = WorldDefinitionManager.GetWorld(0).Levels[level - 1];
                    persistent.PrepareNextRound();
                    var game = persistent.CurrentGame;
                    game.LoadStage();
                    game.StartGame();
                    act(game.Stage);
                    return game;
                }
                void Win(Stage stage)
                {
                    stage.Player.Interact(One<ExitHideout>(stage)); // closed while a victim lives
                    Assert.False(stage.IsFinished);
                    // Setting each victim's state to Dead opens the exit.
                    foreach (var v in stage.Entities.OfType<Victim>()) v.State = NPCState.Dead;
                    stage.Player.Interact(One<ExitHideout>(stage));
                }
                (int, bool, bool, bool) Stars(CampaignGameData g) => (g.Stars, g.VictoryStar, g.CoinsStar, g.StealthStar);

                // Picking the pickable, winning and never being seen gives all three stars.
                Assert.Equal((3, true, true, true), Stars(Play(1, s => { s.Player.Pick(One<PickableEntity>(s)); Win(s); })));
                // Being detected with no pickable taken leaves only the victory star.
                Assert.Equal((1, true, false, false), Stars(Play(1, s => { s.SetPlayerDetected(); Win(s); })));
                // On level 2, picking the first pickable does not earn the coins star.
                Assert.Equal((2, true, false, true), Stars(Play(2, s => { s.Player.Pick(One<PickableEntity>(s)); Win(s); })));
                // The player is killed, then 3100 ms passes the three-second ending. The lost game
                // scores nothing, even with the pickable taken.
                var lost = Play(1, s => { s.Player.Pick(One<PickableEntity>(s)); s.Player.Kill(); Run(s, 3100); });
                Assert.True(lost.Stage.IsFinished);
                Assert.Equal((0, false, false, false), Stars(lost));
            }
            finally { GameManager.Clear(); }
        }
    }
}
