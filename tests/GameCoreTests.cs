/*
 * Drives the game engine headless through whole scenarios. Each test builds level data, creates an
 * engine with GameCoreFactory, steps it with fixed frames of 1/60 s through Run, and checks the
 * events raised or the state left behind. Floor and Corridor build shared layouts. Tests with
 * spiders or turrets also pass an AIEngine, which Run updates before the engine in every frame.
 * The clock lives in a thread-static field, so on a given thread time keeps rising across calls
 * and across tests.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.GameCore.NPC;

namespace AlriVik.SOLVEDOR.Tests
{
    public class GameCoreTests
    {
        /// <summary>
        /// A metal floor of 7 by 7 tiles centred on the origin, its top at y = 5; the spawn point
        /// is above its middle and the end zone far away.
        /// </summary>
        internal static LevelData Floor(int half = 3)
        {
            // Tile coordinates step by 10, so with half 3 the loops run from -3 to 3 and lay 49
            // tiles over x and z from -30 to 30.
            var level = new LevelData { SpawnPoint = new Vector3(0, 15, 0), EndZone = new BoundingBox(new Vector3(1000), new Vector3(1010)) };
            for (int x = -half; x <= half; x++)
                for (int z = -half; z <= half; z++)
                    level.Tiles.Add(new TileData(new IntVector3(x * 10, 0, z * 10), TileTexture.Metal, TileShape.Cube));
            return level;
        }

        /// <summary>
        /// Per thread, because test classes run in parallel and each engine needs its own clock.
        /// </summary>
        [ThreadStatic]
        private static TimeSpan time;

        /// <summary>
        /// Runs frames of 1/60 s until the condition holds or the seconds are up.
        /// </summary>
        internal static bool Run(IGameEngine engine, double seconds, Func<bool> until = null, AIEngine ai = null)
        {
            var step = TimeSpan.FromSeconds(1.0 / 60);
            // A fractional frame count rounds up because i starts at 0: 1.5 s runs 90 frames, and
            // 1.0/60 s runs exactly one.
            for (int i = 0; i < seconds * 60; i++)
            {
                // The clock advances before each frame, so the first frame already sees a total
                // time of one step.
                time += step;
                var gameTime = new GameTime(time, step);
                ai?.Update(gameTime);
                engine.Update(gameTime);
                // The condition is tested after every frame, so Run returns true on the first
                // frame where it holds and false only when every frame has run.
                if (until != null && until())
                    return true;
            }
            return false;
        }

        [Fact]
        public void PlayerSpawnsAndRestsOnTheFloor()
        {
            var engine = GameCoreFactory.CreateEngine(Floor());

            Run(engine, 3);

            // The range leaves a unit of slack around the resting height, so small differences in
            // how the player settles do not fail the test.
            Assert.True(engine.Player.IsOnGround);
            Assert.InRange(engine.Player.Center.Y, 8.5f, 9.5f);
        }

        [Fact]
        public void WalkingIntoTheEndZoneCompletesTheGame()
        {
            var level = Floor();
            // The zone now spans x 20 to 30 at floor height, inside the floor, instead of far
            // away.
            level.EndZone = new BoundingBox(new Vector3(20, 5, -5), new Vector3(30, 15, 5));
            var engine = GameCoreFactory.CreateEngine(level);
            bool completed = false;
            engine.GameCompleted += (s, e) => completed = true;

            // A second of standing still first shows that landing alone does not complete the
            // game.
            Run(engine, 1);
            Assert.False(completed);
            engine.Player.MoveDirection = new Vector2(1, 0);

            Assert.True(Run(engine, 10, () => completed));
        }

        [Fact]
        public void FallingOutOfTheKillZoneLosesTheGame()
        {
            var level = Floor();
            // x 200 lies far beyond the floor's edge at x 30, so the player falls without ever
            // landing.
            level.SpawnPoint = new Vector3(200, 15, 0);
            var engine = GameCoreFactory.CreateEngine(level);
            bool lost = false;
            engine.GameLost += (s, e) => lost = true;

            Assert.True(Run(engine, 30, () => lost));
            // Losing by falling must leave health at exactly zero.
            Assert.Equal(0, engine.Player.Health);
        }

        [Fact]
        public void LavaHurtsAndKills()
        {
            var level = Floor();
            // The lava cube sits one tile above the floor's middle, and the spawn is placed at its
            // very position.
            level.Tiles.Add(new TileData(new IntVector3(0, 10, 0), TileTexture.Lava, TileShape.Cube));
            level.SpawnPoint = new Vector3(0, 10, 0);
            var engine = GameCoreFactory.CreateEngine(level);
            bool damaged = false, lost = false;
            engine.Player.Damaged += (s, e) => damaged = true;
            engine.GameLost += (s, e) => lost = true;

            // Counted right after creation, before any frame has run, so the balls must exist from
            // level load.
            Assert.Equal(8, engine.LavaBalls.Count());
            Assert.True(Run(engine, 10, () => lost));
            Assert.True(damaged);
        }

        [Fact]
        public void LandingOnAGravityButtonTurnsTheWorld()
        {
            var level = Floor();
            // The button sits one tile above the floor's middle, right under a spawn at y 40, so
            // the falling player lands on it.
            level.Buttons.Add(new ButtonData { Translation = new IntVector3(0, 10, 0), Action = ButtonAction.RotateGravityRight90 });
            level.SpawnPoint = new Vector3(0, 40, 0);
            var engine = GameCoreFactory.CreateEngine(level);
            bool started = false, ended = false;
            engine.RotationStarted += (s, e) => started = true;
            engine.RotationEnded += (s, e) => ended = true;

            Assert.Equal(ButtonAction.RotateGravityRight90, engine.GravityButtons.Single().Action);
            // A rotation spans several frames; waiting for the end event and then reading
            // IsRotating checks that the flag is cleared once it is over.
            Assert.True(Run(engine, 10, () => ended));
            Assert.True(started);
            Assert.False(engine.IsRotating);
        }

        /// <summary>
        /// The floor with a metal wall tile 40 units away on both ends of the z axis, one tile
        /// above the floor.
        /// </summary>
        private static LevelData Corridor()
        {
            var level = Floor();
            level.Tiles.Add(new TileData(new IntVector3(0, 10, -40), TileTexture.Metal, TileShape.Cube));
            level.Tiles.Add(new TileData(new IntVector3(0, 10, 40), TileTexture.Metal, TileShape.Cube));
            return level;
        }

        [Fact]
        public void ShootingBothPortalsOpensAPortalThePlayerWalksThrough()
        {
            var engine = GameCoreFactory.CreateEngine(Corridor());
            bool portaled = false;
            engine.Portaled += c => portaled = true;
            // Two seconds let the player land before any shot.
            Run(engine, 2);

            // Half a turn between the shots sends the second one opposite the first, toward the
            // wall at the other end of the corridor.
            engine.ShootLeftPortal();
            Run(engine, 1);
            engine.Player.HorizontalRotation = MathHelper.Pi;
            engine.ShootRightPortal();
            Run(engine, 1);

            var portal = engine.DynamicPortals.Single();
            // Both ends must be placed, or there is no working portal to walk through.
            Assert.True(portal.PortalEnd1.Placed && portal.PortalEnd2.Placed);
            engine.Player.MoveDirection = new Vector2(0, -1);
            Assert.True(Run(engine, 10, () => portaled));
        }

        [Fact]
        public void ALevelPortalCarriesThePlayerAcross()
        {
            var level = Corridor();
            // The ends sit at the two wall tiles' positions, and the first end is turned half a
            // turn about the up axis relative to the second.
            level.StaticPortals.Add(new StaticPortalData(new Vector3(0, 10, -40), Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi),
                new Vector3(0, 10, 40), Quaternion.Identity, StaticPortalData.StaticPortalColor.Red));
            var engine = GameCoreFactory.CreateEngine(level);
            bool portaled = false;
            engine.Portaled += c => portaled = true;
            Run(engine, 2);

            engine.Player.MoveDirection = new Vector2(0, -1);

            Assert.True(Run(engine, 10, () => portaled));
            // A positive z after the portal event shows the player came out at the end near z 40.
            Assert.True(engine.Player.Center.Z > 0);
        }

        [Fact]
        public void ASpiderChasesAndBitesThePlayer()
        {
            var level = Floor(4);
            // Player at x -30 and spider at x 5, 35 units apart on a 9 by 9 tile floor spanning
            // -40 to 40.
            level.SpawnPoint = new Vector3(-30, 15, 0);
            level.Spiders.Add(new SpiderData { SpawnPoint = new Vector3(5, 8, 0), Rotation = Matrix.Identity });
            var engine = GameCoreFactory.CreateEngine(level);
            var ai = new AIEngine(engine);
            bool damaged = false;
            engine.Player.Damaged += (s, e) => damaged = true;
            var start = engine.Spiders.Single().Position;

            // Passing the AI engine makes Run step the spider's agent in every frame.
            Assert.True(Run(engine, 30, () => damaged, ai));
            // The spider must have moved more than 20 units along -x, so a bite from where it
            // spawned does not pass.
            Assert.True(engine.Spiders.Single().Position.X < start.X - 20);
        }

        /// <summary>
        /// A biting spider keeps attacking, two spiders on one spot keep their places, a
        /// wandering spider seeks a point beside itself, a spider killed by lava loses its agent,
        /// and a leg steps back to where it was planted.
        /// </summary>
        [Fact]
        public void SpiderRulesForAttackOverlapWanderDeathAndLegs()
        {
            var level = Floor(4);
            level.Spiders.Add(new SpiderData { SpawnPoint = new Vector3(8, 8, 0), Rotation = Matrix.Identity });
            var engine = GameCoreFactory.CreateEngine(level);
            var ai = new AIEngine(engine);
            // The spider starts 8 units from the player's spawn column; after one second the loop
            // checks its state on each of 30 single frames, so the attack state must hold in every
            // one of them.
            Run(engine, 1, null, ai);
            for (int i = 0; i < 30; i++)
            {
                Run(engine, 1.0 / 60, null, ai);
                Assert.IsType<GameCore.NPC.Spider.SpiderAttackState>(ai.SpiderAgents.Single().CurrentState);
            }

            level = Floor(4);
            level.SpawnPoint = new Vector3(-40, 15, -40);
            // Both spiders share one spawn point far from the player, and the check below requires
            // their positions to stay real numbers.
            level.Spiders.Add(new SpiderData { SpawnPoint = new Vector3(30, 8, 30), Rotation = Matrix.Identity });
            level.Spiders.Add(new SpiderData { SpawnPoint = new Vector3(30, 8, 30), Rotation = Matrix.Identity });
            engine = GameCoreFactory.CreateEngine(level);
            ai = new AIEngine(engine);
            Run(engine, 1, null, ai);
            Assert.All(engine.Spiders, s => Assert.False(float.IsNaN(s.Position.X)));

            // The same level is reused with one spider left, still far from the player.
            level.Spiders.RemoveAt(1);
            engine = GameCoreFactory.CreateEngine(level);
            ai = new AIEngine(engine);
            Run(engine, 1, null, ai);
            var wanderer = ai.SpiderAgents.Single();
            // The spider's target must lie within 12 units of where the spider is.
            Assert.InRange(Vector3.Distance(wanderer.TargetPosition, wanderer.Spider.Position), 0, 12);

            level = Floor();
            // The lava cube sits exactly at the spider's spawn point, so the spider starts inside
            // it.
            level.Tiles.Add(new TileData(new IntVector3(20, 10, 0), TileTexture.Lava, TileShape.Cube));
            level.Spiders.Add(new SpiderData { SpawnPoint = new Vector3(20, 8, 0), Rotation = Matrix.Identity });
            engine = GameCoreFactory.CreateEngine(level);
            ai = new AIEngine(engine);
            // Waits until the engine's spider list is empty, then requires the AI to have dropped
            // that spider's agent as well.
            Assert.True(Run(engine, 10, () => !engine.Spiders.Any(), ai));
            Assert.Empty(ai.SpiderAgents);

            // Takes the first default leg of a body at the origin, facing forward, with up as its
            // up.
            var leg = SpiderLeg.DefaultSpiderLegs(Vector3.Zero, Vector3.Forward, Vector3.Up, SpiderLeg.DefaultRadius)[0];
            Vector3 planted = leg.footPosition;
            leg.Update(Vector3.Zero, Vector3.Forward, Vector3.Up, 0.1);
            // The two updates differ by pi in their last argument; the foot must end within 0.001
            // of where it was first planted.
            leg.Update(Vector3.Zero, Vector3.Forward, Vector3.Up, Math.PI + 0.1);
            Assert.True(Vector3.Distance(planted, leg.footPosition) < 0.001f, $"{planted} stepped to {leg.footPosition}");
        }

        [Fact]
        public void ATurretFiresLaserBullets()
        {
            var level = Floor();
            level.Tiles.Add(new TileData(new IntVector3(20, 10, 0), TileTexture.SixSidedTurret, TileShape.Cube));
            var engine = GameCoreFactory.CreateEngine(level);
            var ai = new AIEngine(engine);
            int shots = 0;
            engine.LaserBulletShot += b => shots++;

            // Waiting for more than one shot shows the turret keeps firing instead of firing once.
            Assert.True(Run(engine, 10, () => shots > 1, ai));
        }
    
        [Fact]
        public void LevelRulesForLavaSlabsPortalColoursAndMissingData()
        {
            var level = Corridor();
            // This lava slab is the only lava tile in the corridor level.
            level.Tiles.Add(new TileData(new IntVector3(10, 10, 0), TileTexture.Lava, TileShape.Slab));
            level.StaticPortals.Add(new StaticPortalData(new Vector3(0, 10, -40), Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi),
                new Vector3(0, 10, 40), Quaternion.Identity, StaticPortalData.StaticPortalColor.Red));
            level.StaticPortals.Add(new StaticPortalData(new Vector3(0, 0, -30), Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi),
                new Vector3(0, 0, 30), Quaternion.Identity, StaticPortalData.StaticPortalColor.Red));
            var engine = GameCoreFactory.CreateEngine(level);

            Assert.DoesNotContain(engine.Cubes, t => t.Shape == TileShape.Slab);
            Assert.Equal(8, engine.LavaBalls.Count());
            // Both portals were given Red; the engine reports the second as Indigo, so a repeated
            // colour is replaced, in the order the portals were added.
            Assert.Equal(new[] { StaticPortalData.StaticPortalColor.Red, StaticPortalData.StaticPortalColor.Indigo },
                engine.StaticPortals.Select(p => p.Color));
            // A null level must throw when the engine is created.
            Assert.Throws<ArgumentNullException>(() => GameCoreFactory.CreateEngine(null));
        }
    }
}
