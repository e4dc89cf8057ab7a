/*
 * Exercises the level editor, the renderer, mesh building and noise generation, several of them on
 * a real graphics device shared through ProgramFixture. window.Run hands each test body the game
 * whose Services and GraphicsDevice it needs. The renderer test steps AI, engine and graphics
 * together and then reads pixels back from the device. The mesh and noise tests need no window.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.GameCore.NPC;
using AlriVik.SOLVEDOR.Graphics;
using AlriVik.SOLVEDOR.Graphics.TexGen;
using AlriVik.SOLVEDOR.Graphics.TexGen.Noise;
using AlriVik.SOLVEDOR.MapEditor;

namespace AlriVik.SOLVEDOR.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so no two of these tests use the
    /// window at the same time.
    /// </summary>
    [Collection("Window")]
    public class GraphicsTests
    {
        private readonly ProgramFixture window;

        public GraphicsTests(ProgramFixture window)
        {
            this.window = window;
        }

        [Fact]
        public void TheEditorPlacesAndErasesWhatTheCursorPoints()
        {
            window.Run(game =>
            {
                // The editor starts from empty level data, so everything found afterwards was
                // placed by this test.
                var editor = new GameLevelEditor("test", new LevelData());
                editor.SetGraphicsEngine(new GraphicsEngine(editor, new ContentManager(game.Services), game.GraphicsDevice));
                Vector3 start = editor.CursorPosition;

                editor.PlaceEntity();                                  // cube
                editor.MoveCursor(Vector3.UnitX);
                // Placing and then erasing on the same cell leaves only the first cube, which the
                // later Single lookup relies on.
                editor.PlaceEntity();
                editor.EraseEntity();
                // Each CycleEntity moves on to the next kind of thing to place, so the order of
                // these calls fixes which kind each placement makes.
                editor.CycleEntity();
                editor.PlaceEntity();                                  // ramp
                editor.MoveCursor(Vector3.UnitX);
                editor.CycleEntity();
                editor.PlaceEntity();                                  // gravity button
                editor.MoveCursor(Vector3.UnitX);
                editor.CycleEntity();
                editor.PlaceEntity();                                  // spider
                editor.MoveCursor(Vector3.UnitX);
                editor.CycleEntity();
                editor.PlaceEntity();                                  // static portal, first end
                editor.MoveCursor(Vector3.UnitX);
                editor.PlaceEntity();                                  // and the second
                // The cursor moves up rather than along x before the spawn point is placed.
                editor.MoveCursor(Vector3.UnitY);
                editor.CycleEntity();
                editor.PlaceEntity();                                  // spawn point
                editor.MoveCursor(Vector3.UnitX);
                editor.CycleEntity();
                editor.PlaceEntity();                                  // end zone
                Vector3 end = editor.CursorPosition;

                LevelData level = editor.GetLevelData();
                // Tile shapes are sorted before the comparison, so the order in which GetLevelData
                // lists them does not matter.
                Assert.Equal(new[] { TileShape.Cube, TileShape.Ramp }, level.Tiles.Select(t => t.Shape).OrderBy(s => s));
                Assert.Equal(start, level.Tiles.Single(t => t.Shape == TileShape.Cube).Translation.ToVector3());
                Assert.Single(level.Buttons);
                Assert.Single(level.Spiders);
                Assert.Single(level.StaticPortals);
                // The end zone must be centred on the cell where the cursor stood when it was
                // placed.
                Assert.Equal(end, (level.EndZone.Min + level.EndZone.Max) / 2);
                Assert.NotEqual(Vector3.Zero, level.SpawnPoint);
                // The two placements on different cells must become one portal with two distinct
                // ends.
                Assert.NotEqual(level.StaticPortals[0].Portal1.Translation, level.StaticPortals[0].Portal2.Translation);
            });
        }

        [Fact]
        public void EachPaintingFaceNarrowsTheCursorToItsOwnSide()
        {
            window.Run(game =>
            {
                var graphics = new GraphicsEngine(new GameLevelEditor("test", new LevelData()), new ContentManager(game.Services), game.GraphicsDevice);
                // The cursor box runs from the origin to 10 on each axis, with no rotation.
                var cursor = new LevelEditorCursor(graphics, Vector3.Zero, new Vector3(10), Quaternion.Identity, new LevelEditorCamera());
                foreach (var (face, opposite) in new[] { (LevelEditorCursor.PaintingFaces.FRONT, LevelEditorCursor.PaintingFaces.BACK),
                    (LevelEditorCursor.PaintingFaces.TOP, LevelEditorCursor.PaintingFaces.BOTTOM), (LevelEditorCursor.PaintingFaces.LEFT, LevelEditorCursor.PaintingFaces.RIGHT) })
                {
                    cursor.PaintingFace = face;
                    BoundingBox one = cursor.Marker.bbox;
                    cursor.PaintingFace = opposite;
                    BoundingBox other = cursor.Marker.bbox;
                    // The mean of all four corners of the two boxes must lie at the origin, so
                    // each pair of opposite faces gives markers mirrored about it.
                    Vector3 between = (one.Min + one.Max + other.Min + other.Max) / 4;
                    Assert.NotEqual(one, other);
                    Assert.True(between.Length() < 0.001f, $"{face} {one} and {opposite} {other}");
                }
            });
        }

        /// <summary>
        /// A level with every kind of thing the renderer draws.
        /// </summary>
        internal static LevelData Everything()
        {
            // Builds on the shared floor from GameCoreTests.
            var level = GameCoreTests.Floor();
            int x = -30;
            // x += 10 runs before each use, so the seven cubes sit at x -20, -10, 0 and on up to
            // 40, one tile up at z -30; brick is at -10 and lava at 10.
            foreach (TileTexture texture in new[] { TileTexture.Wood, TileTexture.Brick, TileTexture.Concrete, TileTexture.Lava, TileTexture.Rubber, TileTexture.SixSidedTurret, TileTexture.RotatingTurret })
                level.Tiles.Add(new TileData(new IntVector3(x += 10, 10, -30), texture, TileShape.Cube));
            level.Tiles.Add(new TileData(new IntVector3(-30, 10, 30), TileTexture.Metal, TileShape.Ramp));
            level.Tiles.Add(new TileData(new IntVector3(0, 10, -40), TileTexture.Metal, TileShape.Cube));
            level.Tiles.Add(new TileData(new IntVector3(0, 10, 40), TileTexture.Metal, TileShape.Cube));
            // The button keeps its default action.
            level.Buttons.Add(new ButtonData { Translation = new IntVector3(20, 10, 20) });
            level.Spiders.Add(new SpiderData { SpawnPoint = new Vector3(20, 8, 0), Rotation = Matrix.Identity });
            // Both ends sit at floor height and are turned a quarter turn about the right axis.
            level.StaticPortals.Add(new StaticPortalData(new Vector3(-20, 0, 30), Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.PiOver2),
                new Vector3(20, 0, 30), Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.PiOver2), StaticPortalData.StaticPortalColor.Red));
            level.EndZone = new BoundingBox(new Vector3(25, 5, 25), new Vector3(35, 15, 35));
            return level;
        }

        [Fact]
        public void TheRendererDrawsALevelWithEverythingInIt()
        {
            window.Run(game =>
            {
                var device = game.GraphicsDevice;
                var engine = GameCoreFactory.CreateEngine(Everything());
                var ai = new AIEngine(engine);
                var graphics = new GraphicsEngine(engine, new ContentManager(game.Services), device);
                // The shot gives the renderer a placed portal end to draw alongside the static
                // portals.
                engine.ShootLeftPortal();
                var time = TimeSpan.Zero;
                for (int i = 0; i < 20; i++)
                {
                    // Time advances inside the constructor call: 20 frames of 1/60 s, each with
                    // AI, engine and graphics updated before drawing.
                    var gameTime = new GameTime(time += TimeSpan.FromSeconds(1.0 / 60), TimeSpan.FromSeconds(1.0 / 60));
                    ai.Update(gameTime);
                    engine.Update(gameTime);
                    graphics.Update(gameTime);
                    graphics.Draw(gameTime);
                }

                var pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
                // Read back after the last Draw, so the pixels are those of the twentieth frame.
                device.GetBackBufferData(pixels);
                // The camera faces the brick, concrete and lava cubes. Brick and lava are drawn after
                // the metal floor, and the nearest lava ball stands out of the lava cube's face;
                // untextured they come out white, and the balls black.
                Vector3 eye = engine.Player.EyePosition;
                // Rebuilds the player's camera with a 45-degree field of view and clip planes at
                // 0.1 and 1000; projected points land on the drawn pixels only if these match the
                // renderer's own camera.
                var view = Matrix.CreateLookAt(eye, eye + engine.Player.Forward, -engine.Player.Down);
                var projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, .1f, 1000);
                Vector3 ball = engine.LavaBalls.Select(b => b.Center).OrderBy(c => Vector3.Distance(c, eye)).First();
                // The first two points lie on the +z faces of the brick and lava cubes, whose
                // centres sit 5 units further back at z -30.
                foreach (Vector3 point in new[] { new Vector3(-10, 10, -25), new Vector3(10, 10, -25), ball })
                {
                    Vector3 screen = device.Viewport.Project(point, projection, view, Matrix.Identity);
                    // Screen coordinates are cut down to whole pixels and indexed row by row using
                    // the viewport width.
                    Color pixel = pixels[(int)screen.Y * device.Viewport.Width + (int)screen.X];
                    // Red must beat twice the blue plus 20: (200, 50, 50) passes because 200 >
                    // 120, while a grey (128, 128, 128) fails.
                    Assert.True(pixel.R > 2 * pixel.B + 20, $"{point} drawn as {pixel}");
                }
            });
        }

        [Fact]
        public void BeveledCubeFacesRingAnInnerFaceAndPointOut()
        {
            var bounds = new IProceduralTexture.PreferredBounds(0, 0, 0, 1, 1, 0, 1, 1);
            var cube = GraphicsUtil.BeveledCube(new Vector3(-5), new Vector3(5), bounds, Color.Gray, Color.White, 0.1f, 0, uint.MaxValue);
            // With 2 as the last argument every vertex faces up, so only the top face is built.
            var top = GraphicsUtil.BeveledCube(new Vector3(-5), new Vector3(5), bounds, Color.Gray, Color.White, 0.1f, 0, 2);
            var ramp = GraphicsUtil.BeveledRamp(new Vector3(-5), new Vector3(5), bounds, Color.Gray, Color.White, 0.1f, 0, Quaternion.Identity, uint.MaxValue);

            // Each face contributes 10 triangles of 3 indices, 180 in all for six faces.
            Assert.Equal(6 * 10 * 3, cube.inds.Length);
            Assert.All(top.verts, v => Assert.Equal(Vector3.Up, v.Normal));
            Assert.Equal(4, top.verts.Count(v => v.Color == Color.White));
            // The white vertices sit near x ±4.5, inside the cube's ±5 edge, so they mark the
            // inner face that the bevel ring surrounds.
            Assert.All(top.verts.Where(v => v.Color == Color.White), v => Assert.InRange(Math.Abs(v.Position.X), 4.4f, 4.6f));
            // The ramp has three faces of 10 triangles and two of 7.
            Assert.Equal(3 * 10 * 3 + 2 * 7 * 3, ramp.inds.Length);
            for (int i = 0; i < cube.inds.Length; i += 3)
            {
                Vector3 p1 = cube.verts[cube.inds[i]].Position, p2 = cube.verts[cube.inds[i + 1]].Position, p3 = cube.verts[cube.inds[i + 2]].Position;
                // The cube is centred on the origin, so the cross product of each triangle's
                // edges, in index order, must point the same way as its centroid; a triangle with
                // its winding reversed would fail.
                Assert.True(Vector3.Dot(Vector3.Cross(p3 - p1, p2 - p1), (p1 + p2 + p3) / 3) > 0);
            }
        }

        [Fact]
        public void NoiseStaysBetweenZeroAndOne()
        {
            var noise = new Fractal(64, 1.0 / 16, 3);

            // Every value must lie between 0 and 1, and more than 100 distinct values rule out a
            // constant or coarse result.
            Assert.All(noise.values.Cast<float>(), v => Assert.InRange(v, 0f, 1f));
            Assert.True(noise.values.Cast<float>().Distinct().Count() > 100);
        }
    }
}
