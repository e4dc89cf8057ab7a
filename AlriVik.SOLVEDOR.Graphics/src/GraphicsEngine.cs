/*
 * Renders the game world with one XNA BasicEffect: static tile geometry baked into vertex and
 * index buffers per tile texture, then buttons, spiders, turrets, lava balls, portals, the goal,
 * user markers and debug shapes. RebuildStatics turns the engine's cubes into one buffer pair per
 * texture and recreates the button and static-portal renderers, and engine events keep the portal
 * set current between rebuilds. Update advances textures and animation, and Draw renders into one
 * of two render targets that swap every top-level frame, so portals can sample the previous frame
 * from lastFrame. While portals draw, nestedRender is set, so any reentrant Draw keeps the current
 * target and camera instead of starting a new frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.GameCore;
using AlriVik.SOLVEDOR.GameState;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.DataContracts;
using AlriVik.SOLVEDOR.Graphics.ModelGen;
using AlriVik.SOLVEDOR.Framework.Graphics;
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.Graphics
{
    public sealed class GraphicsEngine : IGraphicsEngine
    {
        /// <summary>
        /// One drawable batch of static geometry: the faces of every cube that shares a tile
        /// texture, with the cube type that brackets the draw with its Begin and End.
        /// </summary>
        private sealed class TileSet
        {
            public CubeType type;
            public VertexBuffer vertexBuffer;
            public IndexBuffer indexBuffer;
        }

        /// <summary>
        /// Passed to CubeType.loadCubeTypes as its size argument when the cube types are loaded.
        /// </summary>
        private const int TEXDIM = 512;
        private readonly GraphicsDevice device;
        private readonly IGameEngine engine;

        /// <summary>
        /// Debug toggles read during Draw: goal bounds are handed to goalDraw, and gravity
        /// directions enable the arrow block in DrawMarkers.
        /// </summary>
        private bool drawGoalBounds;
        private bool drawGravityDirs;

        private BasicEffect effect;

        /// <summary>
        /// Ping-pong targets sized to the viewport at construction; Draw swaps them at the start of
        /// each top-level frame, so lastFrame holds the finished previous image that portal
        /// rendering reads.
        /// </summary>
        private RenderTarget2D lastFrame, thisFrame;

        /// <summary>
        /// Renderers recreated by RebuildStatics; the portal set also changes through the engine's
        /// static portal events.
        /// </summary>
        private HashSet<ButtonModel> buttons = new HashSet<ButtonModel>();
        private HashSet<PortalRender> portals = new HashSet<PortalRender>();

        /// <summary>
        /// Every loaded cube type by texture, while tileSets only holds textures used by at least
        /// one drawn cube, so lava lookups go through this dictionary.
        /// </summary>
        private Dictionary<TileTexture, CubeType> allCubeTypes;
        private Dictionary<TileTexture, TileSet> tileSets;
        private GoalDraw goalDraw;

        private SpiderModel spiderModel;
        private SixTurretDraw sixTurretModel;
        private RotatingTurretDraw rotatingTurretModel;
        private LavaDraw lavaBalls;

        private readonly PrimitiveLineBatch lineBatch;
        private readonly SpriteBatch spriteBatch;

        /// <summary>
        /// True while linked portals are being drawn; Draw then skips the target swap, the clear,
        /// the camera setup and the final copy to the back buffer.
        /// </summary>
        private bool nestedRender = false;

        public GraphicsEngine(IGameEngine gameEngine, ContentManager content,
            GraphicsDevice graphicsDevice)
        {
            engine = gameEngine;
            device = graphicsDevice;

            // Cube types must be loaded before RebuildStatics, which looks each cube's texture up
            // in them, and the effect must exist before it because every ButtonModel receives it.
            allCubeTypes = CubeType.loadCubeTypes(graphicsDevice, content, TEXDIM);

            device.DepthStencilState = GraphicsUtil.DepthStencilState.StencilNone;
            effect = new BasicEffect(device);

            RebuildStatics();
            goalDraw = new GoalDraw(engine, device, effect);
            spiderModel = new SpiderModel(graphicsDevice);
            sixTurretModel = new SixTurretDraw(graphicsDevice);
            rotatingTurretModel = new RotatingTurretDraw(graphicsDevice);
            lavaBalls = new LavaDraw(device);

            lineBatch = new PrimitiveLineBatch(device);
            spriteBatch = new SpriteBatch(device);

            // Both targets are cleared once so the first frame's portals sample a filled image.
            lastFrame = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            graphicsDevice.SetRenderTarget(lastFrame);
            graphicsDevice.Clear(Color.Azure);

            thisFrame = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            graphicsDevice.SetRenderTarget(thisFrame);
            graphicsDevice.Clear(Color.Azure);
            graphicsDevice.SetRenderTarget(null);

            // Keeps the portal set in step with the engine between calls to RebuildStatics.
            gameEngine.StaticPortalAdded += gameEngine_StaticPortalAdded;
            gameEngine.StaticPortalRemoved += gameEngine_StaticPortalRemoved;
            gameEngine.SpiderRemoved += gameEngine_SpiderRemoved;
        }

        private void gameEngine_SpiderRemoved(object sender, ItemRemovedEventArgs<ISpider> e)
        {
            // Passes the removed spider to spiderModel, whose broken spiders are advanced in
            // Update and drawn in Draw.
            spiderModel.GoKaboom(e.Item);
        }

        private void gameEngine_StaticPortalRemoved(IStaticPortal portal)
        {
            // Removes every renderer whose portal matches, so duplicates for the same portal all
            // go.
            portals.RemoveWhere(p => p.portal == portal);
        }

        private void gameEngine_StaticPortalAdded(IStaticPortal portal)
        {
            portals.Add(new PortalRender(device, this, engine, portal));
        }

        public void SetDrawGoalBounds(bool draw)
        {
            drawGoalBounds = draw;
        }

        public void SetDrawGravityDirections(bool draw)
        {
            drawGravityDirs = draw;
        }

        /// <summary>
        /// Called once per frame before Draw; advances animated tile textures, spider legs, broken
        /// spiders, lava, the goal indicator, turrets and portal state.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Update textures
            foreach (var pair in tileSets)
                pair.Value.type.texture.Update();
            // Each leg gets the spider's position, its forward and up axes taken from its
            // rotation, and the game time in tenths of a second (milliseconds / 100, so 2500 ms
            // gives 25).
            foreach (var spider in engine.Spiders)
                foreach (var leg in spider.Legs)
                    leg.Update(spider.Position, Vector3.Transform(Vector3.Forward, spider.Rotation), Vector3.Transform(Vector3.Up, spider.Rotation), gameTime.TotalGameTime.TotalMilliseconds / 100);
            spiderModel.UpdateBrokenSpiders();
            // Lava's texture is advanced here as well because lava balls draw with it even when no
            // cube uses lava and so no lava tile set exists.
            if (allCubeTypes[TileTexture.Lava] != null)
                    allCubeTypes[TileTexture.Lava].texture.Update();
            // The goal drawer gets the player's eye, up (the negated down vector), forward, and
            // the centre of the end zone box.
            goalDraw.Update(engine.Player.EyePosition, -engine.Player.Down, engine.Player.Forward,
                            (engine.EndZone.Min + engine.EndZone.Max) / 2);
            sixTurretModel.Update();
            PortalRender.Update();
        }

        /// <summary>
        /// Debug box outline drawn by DrawMarkers: parts hidden behind geometry take hiddenColor,
        /// visible parts add up to color; the constructors without a box leave bbox at its default,
        /// and hiddenColor defaults to Black.
        /// </summary>
        public class MarkedBox
        {
            public BoundingBox bbox;
            public Color color;
            public Color hiddenColor;

            public MarkedBox(BoundingBox bb, Color c)
            {
                bbox = bb;
                color = c;
                hiddenColor = Color.Black;
            }

            public MarkedBox(BoundingBox bb, Color c, Color hc)
            {
                bbox = bb;
                color = c;
                hiddenColor = hc;
            }

            public MarkedBox(Color c, Color hc)
            {
                color = c;
                hiddenColor = hc;
            }

            public MarkedBox(Color c)
            {
                color = c;
                hiddenColor = Color.Black;
            }
        }
        /// <summary>
        /// Debug arrow from start to end with the given radius, drawn with the same hidden and
        /// visible colour scheme as MarkedBox.
        /// </summary>
        public class MarkedArrow
        {
            public Vector3 start;
            public Vector3 end;
            public Color color;
            public Color hiddenColor;
            public float radius;

            public MarkedArrow(Vector3 start, Vector3 end, float radius, Color color, Color hiddenColor)
            {
                this.start = start;
                this.end = end;
                this.color = color;
                this.radius = radius;
                this.hiddenColor = hiddenColor;
            }
        }

        /// <summary>
        /// Markers accumulate: nothing in this class removes them, so each added marker is drawn
        /// every frame from then on.
        /// </summary>
        private List<MarkedBox> markedBoxes = new List<MarkedBox>();
        private List<MarkedArrow> markedArrows = new List<MarkedArrow>();

        public void AddBoxMarker(MarkedBox x)
        {
            markedBoxes.Add(x);
        }

        public void AddArrowMarker(MarkedArrow x)
        {
            markedArrows.Add(x);
        }

        /// <summary>
        /// At top level, swaps the targets, clears, builds the camera from the player, draws the
        /// scene into thisFrame and copies it to the back buffer; when nested, draws the scene with
        /// whatever target and matrices are already set.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // Hardware setup
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.LightingEnabled = true;

            effect.DirectionalLight0.Direction = new Vector3(0.5f, -1f, 0.5f);
            effect.DirectionalLight0.DiffuseColor = new Vector3(0.75f, 0.75f, 0.75f);
            effect.DirectionalLight0.SpecularColor = new Vector3(0.25f, 0.25f, 0.25f);
            effect.DirectionalLight0.Enabled = true;

            effect.DirectionalLight1.Direction = new Vector3(-0.25f, 0.5f, -0.25f);
            effect.DirectionalLight1.DiffuseColor = effect.DirectionalLight0.DiffuseColor;
            effect.DirectionalLight1.SpecularColor = effect.DirectionalLight0.SpecularColor;
            effect.DirectionalLight1.Enabled = true;

            effect.DirectionalLight2.Enabled = false;
            effect.AmbientLightColor = new Vector3(0.1f, 0.1f, 0.1f);

            // A new wireframe rasterizer state is set each frame while the debug flag is on.
            if (DebugMode.renderWireFrame)
            {
                RasterizerState rasterizerState1 = new RasterizerState();
                rasterizerState1.FillMode = FillMode.WireFrame;
                device.RasterizerState = rasterizerState1;
            }

            // Projection stuff

            Matrix view = effect.View;
            // Starts from the effect's current matrices so a nested render keeps the camera its
            // caller set.
            Matrix projection = effect.Projection;
            Matrix world = effect.World;

            device.BlendState = BlendState.AlphaBlend;

            // Swapping before the clear makes the image finished last frame become lastFrame,
            // while the older target is reused for this frame.
            if (!nestedRender)
            {
                var swap = lastFrame;
                lastFrame = thisFrame;
                thisFrame = swap;

                device.SetRenderTarget(thisFrame);
                device.DepthStencilState = GraphicsUtil.DepthStencilState.StencilNone;
                // Clears colour, depth and stencil together: depth to 1, the far plane, and
                // stencil to 0.
                device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, new Color(64, 64, 64), 1, 0);
            }


            if (!nestedRender)
            {
                // The camera's up is the opposite of the player's down, so the view turns with the
                // player's gravity.
                view = Matrix.CreateLookAt(
                    engine.Player.EyePosition,
                    engine.Player.EyePosition + engine.Player.Forward,
                    -engine.Player.Down);

                // A 45 degree vertical field of view, with near plane 0.1 and far plane 1000.
                projection = Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.PiOver4,
                    device.Viewport.AspectRatio,
                    .1f,
                    1000
                    );

                effect.Projection = projection;
                effect.View = view;

                world = Matrix.CreateTranslation(Vector3.Zero);
                effect.World = world;
            }

            // BasicEffect picks its technique from the flags when a pass is applied, so the
            // technique is brought up to date before its pass is taken for the tiles.
            effect.CurrentTechnique.Passes[0].Apply();
            // Flags are set again at the start of each pass because DrawMarkers leaves texturing
            // off at the end of the previous pass.
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                effect.TextureEnabled = true;
                effect.VertexColorEnabled = true;
                effect.LightingEnabled = true;

                foreach (var pair in tileSets)
                {
                    // Begin and End bracket each tile set's draw; the primitive count is index
                    // count / 3, so 36 indices draw 12 triangles.
                    pair.Value.type.Begin(device, effect, pass);
                    device.SetVertexBuffer(pair.Value.vertexBuffer);
                    device.Indices = pair.Value.indexBuffer;

                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, pair.Value.vertexBuffer.VertexCount, 0, pair.Value.indexBuffer.IndexCount / 3);

                    pair.Value.type.End(device, effect, pass);
                }

                // Reapplied so the models below start from this pass's state after the tile sets'
                // Begin and End calls.
                pass.Apply();

                foreach (ButtonModel button in buttons)
                    button.Draw(world, pass, projection, view);
                foreach (var spider in engine.Spiders)
                    spiderModel.Draw(effect, pass, spider, gameTime);
                spiderModel.DrawBrokenSpiders(effect, pass);
                foreach (var turret in engine.SixSidedTurrets)
                {
                    sixTurretModel.Draw(effect, pass, turret);
                }
                foreach (var turret in engine.RotatingTurrets)
                {
                    rotatingTurretModel.Draw(effect, pass, turret, gameTime);
                }
                // Lava balls use the lava tile texture, fetched from allCubeTypes because tileSets
                // has no lava entry when no cube uses lava.
                if (engine.LavaBalls.Count() > 0)
                {
                    lavaBalls.Draw(effect, pass, allCubeTypes[TileTexture.Lava].texture.GetTexture(), engine.LavaBalls);
                }
                foreach (var portal in engine.DynamicPortals)
                {
                    // Only a dynamic portal with exactly one end placed is drawn here, black for
                    // end 1 and white for end 2; with neither or both ends placed this block draws
                    // nothing.
                    if (portal.PortalEnd1.Placed)
                    {
                        if (!portal.PortalEnd2.Placed)
                            PortalRender.DrawUnmatchedPortal(device, effect, pass, portal.PortalEnd1, DynamicPortalColorColor.GetColor(DynamicPortalColor.Black));
                    }
                    else if (portal.PortalEnd2.Placed)
                    {
                        PortalRender.DrawUnmatchedPortal(device, effect, pass, portal.PortalEnd2, DynamicPortalColorColor.GetColor(DynamicPortalColor.White));
                    }
                }

                // Stats are reset and drawn only at top level and only through the first portal,
                // so nested renders neither reset nor draw them.
                if (portals.Count > 0)
                {
                    if (!nestedRender)
                    {
                        portals.First().ClearStats();
                    }

                    // The previous flag is restored rather than cleared, so a nested render that
                    // reaches this block leaves nestedRender true for its caller.
                    var oldNestedRender = nestedRender;
                    nestedRender = true;
                    foreach (PortalRender portal in portals)
                    {
                        // Each portal receives lastFrame, the previous frame's finished image.
                        portal.DrawLinkedPortals(gameTime, effect, pass, lastFrame);
                    }
                    nestedRender = oldNestedRender;

                    // hack!
                    if (!nestedRender)
                    {
                        portals.First().DrawStats();
                    }
                }

                // Particles for static and dynamic portals are oriented from the player's eye, up
                // and forward vectors.
                foreach (var portal in engine.StaticPortals)
                    PortalRender.DrawPortalParticles(device, effect, pass, engine.Player.EyePosition, -engine.Player.Down, engine.Player.Forward, portal);
                foreach (var portal in engine.DynamicPortals)
                    PortalRender.DrawPortalParticles(device, effect, pass, engine.Player.EyePosition, -engine.Player.Down, engine.Player.Forward, portal);
                // The goal is drawn at the centre of the end zone, with its bounds when
                // drawGoalBounds is set.
                goalDraw.Draw(pass, world, (engine.EndZone.Min + engine.EndZone.Max) / 2, drawGoalBounds, engine.EndZone);

                //draw markers
                DrawMarkers(pass);

            }

            if (!nestedRender)
            {
                // Returns to the back buffer to copy the finished frame onto it; nested renders
                // skip this.
                device.SetRenderTarget(null);

                spriteBatch.Begin();

                spriteBatch.Draw(thisFrame, new Rectangle(0, 0, thisFrame.Width, thisFrame.Height), Color.White);
                var blur = 0f;
                if (blur == 0)
                {
                    spriteBatch.Draw(thisFrame, new Rectangle(0, 0, thisFrame.Width,
                                                              thisFrame.Height), Color.White);
                }
                else
                {
                    for (float x = -blur / 2; x <= blur / 2; x += blur / 5)
                    {
                        for (float y = -blur / 2; y <= blur / 2; y += blur / 5)
                        {
                            spriteBatch.Draw(thisFrame, new Rectangle((int)x,(int)y,thisFrame.Width,thisFrame.Height),Color.White * 0.04f);
                        }
                    }
                }


                spriteBatch.End();
            }



            //Debug lines
            lineBatch.Begin(effect.View, effect.Projection);
            // Debug shapes use the effect's current matrices and are drawn after the copy,
            // straight into whatever target is now set.
            foreach (var o in engine.DebugLines)
                lineBatch.DrawLine(o.P1, o.P2, o.Color);
            foreach (var o in engine.DebugSpheres)
                lineBatch.DrawSphere(o.Center, o.Radius, o.Color);
            if (DebugMode.renderSpiderJoints)
                foreach (var spider in engine.Spiders)
                {
                    // The spider-space point 4.125 - 1.775 = 2.35 units up, rotated and moved to
                    // the spider, is the base the legs are measured from.
                    var abdomenBase = (Vector3.Transform(new Vector3(0, 4.125f, 0) - new Vector3(0, 1.775f, 0), spider.Rotation) + spider.Position);
                    var spiderUp = Vector3.Transform(Vector3.Up, spider.Rotation);
                    var spiderRight = Vector3.Transform(Vector3.Right, spider.Rotation);
                    var spiderForward = Vector3.Transform(Vector3.Forward, spider.Rotation);
                    foreach (var leg in spider.Legs)
                    {
                        lineBatch.DrawSphere(leg.footPosition + leg.footHeight * Vector3.Transform(Vector3.Up, spider.Rotation), .5f, Color.Red);
                        var jointBtoC = Vector3.Distance(abdomenBase, (leg.footPosition - Vector3.Transform(new Vector3(0, leg.footHeight, 0), spider.Rotation)));
                        // Law of cosines for two segments of length 4 spanning distance d: cos =
                        // (16 + d*d - 16) / (8d) = d/8, so d = 4 gives acos(0.5) = 60 degrees; the
                        // clamp keeps acos defined once d exceeds 8.
                        var jointCtoD = (float)Math.Acos(MathHelper.Clamp((16 + jointBtoC * jointBtoC - 16) / (8 * jointBtoC), -1, 1));
                        var jointAtoB = -(GameMath.AngleBetween(spiderUp, leg.footPosition - abdomenBase) - jointCtoD - HelperConstants.PI / 2) - HelperConstants.PI / 4;
                        var yaw = Matrix.CreateFromAxisAngle(Vector3.Up, GameMath.AngleBetweenComplete(spiderRight, leg.footPosition - spider.Position, spiderForward));
                        var mat = Matrix.CreateFromAxisAngle(Vector3.Forward, jointAtoB) * yaw;
                        // The point 4 units along x, turned by the joint angle about Forward and
                        // by the yaw, then placed in the spider's frame at abdomenBase, marks the
                        // next joint with a blue sphere.
                        var jointCposTemp = Vector3.Transform(new Vector3(4, 0, 0), mat * spider.Rotation * Matrix.CreateTranslation(abdomenBase) * world);
                        lineBatch.DrawSphere(jointCposTemp, .5f, Color.Blue);
                    }
                }
            // Bullets are drawn as spheres of radius 0.5 in their own colour.
            foreach (var portalBullet in engine.PortalBullets)
            {
                lineBatch.DrawSphere(portalBullet.Position, .5f, DynamicPortalColorColor.GetColor(portalBullet.Color));
            }
            foreach (var laserBullet in engine.LaserBullets)
            {
                lineBatch.DrawSphere(laserBullet.Position, .5f, laserBullet.Color);
            }
            lineBatch.End();
        }

        /// <summary>
        /// Rebuilds all static geometry from engine.Cubes and recreates the button and
        /// static-portal renderers; Draw only reads these cached results, so call this after the
        /// cube, button or static portal layout changes.
        /// </summary>
        public void RebuildStatics()
        {
            var allSides = new Dictionary<TileTexture, List<VertexPositionColorNormalTexture>>();
            var allInds = new Dictionary<TileTexture, List<short>>();

            foreach (var cube in engine.Cubes)
            {
                // Empty and move-marker tiles produce no geometry.
                if (cube.TileType == TileTexture.None || cube.TileType == TileTexture.MoveMarker)
                    continue;
                if (!allSides.ContainsKey(cube.TileType))
                {
                    allSides[cube.TileType] = new List<VertexPositionColorNormalTexture>();
                    allInds[cube.TileType] = new List<short>();
                }

                // Cubes are centred on Translation with corners half the size away: size (2,2,2)
                // at (5,0,0) spans (4,-1,-1) to (6,1,1).
                var extents = cube.Size / 2;
                var type = allCubeTypes[cube.TileType];

                GraphicsUtil.ModelColorNormalTexture model;
                switch (cube.Shape)
                {
                    case TileShape.Cube:
                        model = GraphicsUtil.BeveledCube(cube.Translation - extents, cube.Translation + extents, type.texture.GetPreferredBounds(), type.borderColor, type.faceColor, type.bevelAmount, type.bevelRaise, uint.MaxValue);
                        break;
                    case TileShape.Ramp:
                        model = GraphicsUtil.BeveledRamp(cube.Translation - extents, cube.Translation + extents, type.texture.GetPreferredBounds(), type.borderColor, type.faceColor, type.bevelAmount, type.bevelRaise, cube.Orientation, uint.MaxValue);
                        break;

                    // Unknown shapes are logged and drawn as a plain cube.
                    default:
                        Console.WriteLine("ERROR: Invalid cube type");
                        model = GraphicsUtil.BeveledCube(cube.Translation - extents, cube.Translation + extents, type.texture.GetPreferredBounds(), type.borderColor, type.faceColor, type.bevelAmount, type.bevelRaise, uint.MaxValue);
                        break;
                }

                var sides = allSides[cube.TileType];
                var inds = allInds[cube.TileType];
                // Rebase receives the number of vertices already collected, which is where this
                // cube's vertices begin in the shared buffer.
                int count = sides.Count;
                sides.AddRange(model.verts);
                inds.AddRange(GraphicsUtil.Rebase(model.inds, (short)count));
            }

            // A fresh dictionary replaces the old one, so a texture no longer used by any cube
            // loses its tile set.
            tileSets = new Dictionary<TileTexture, TileSet>();

            foreach (var pair in allSides)
            {
                TileSet set = new TileSet();
                var vertPair = pair.Value.ToArray();
                set.vertexBuffer = new VertexBuffer(device, typeof(VertexPositionColorNormalTexture), vertPair.Length, BufferUsage.WriteOnly);
                set.vertexBuffer.SetData(vertPair);

                var indPair = allInds[pair.Key].ToArray();
                // Indices are 16-bit, matching the short lists built above.
                set.indexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits, indPair.Length, BufferUsage.WriteOnly);
                set.indexBuffer.SetData(indPair);

                set.type = allCubeTypes[pair.Key];
                tileSets[pair.Key] = set;
            }

            // Buttons and static portals are recreated from the engine's current lists; 30 is
            // passed to each ButtonModel.
            buttons.Clear();
            foreach (var button in engine.GravityButtons)
            {
                buttons.Add(new ButtonModel(device, effect, 30, button));
            }
            portals.Clear();
            foreach (var portal in engine.StaticPortals)
            {
                portals.Add(new PortalRender(device, this, engine, portal));
            }
        }

        /// <summary>
        /// Draws user boxes, user arrows and, when enabled, gravity arrows. Boxes and user arrows
        /// take two additive passes: hiddenColor under the DepthNone state, then color minus
        /// hiddenColor under DepthRead. Where both land, the sum is color; where only the first
        /// lands, hiddenColor shows. E.g. color (255,0,0) with hidden (64,0,0) adds 64 then 191.
        /// </summary>
        private void DrawMarkers(EffectPass pass)
        {
            //Draw user markers

            if (markedBoxes.Count>0 || markedArrows.Count>0 || drawGravityDirs)
            {
                effect.TextureEnabled = false;
                effect.VertexColorEnabled = true;
                effect.LightingEnabled = false;
                // Alpha 0.6 applies only to the boxes; it is set back to 1 before the arrows are
                // drawn.
                effect.Alpha = 0.6f;

                // Blend and depth-stencil states are saved so they can be restored after the
                // markers; the depth states used below are derived from the saved one.
                var oldBlend = device.BlendState;
                var oldStconciles = device.DepthStencilState;
                device.BlendState = BlendState.Additive;
                device.DepthStencilState = GraphicsUtil.DepthStencilState.DepthNone(oldStconciles);
                // Applied again so the changed flags and alpha take effect before drawing.
                effect.CurrentTechnique.Passes[0].Apply();

                foreach (var marker in markedBoxes)
                {
                    var verts = GraphicsUtil.CubeOutline(marker.bbox.Min, marker.bbox.Max, marker.hiddenColor);
                    device.DrawUserPrimitives(PrimitiveType.TriangleList, verts, 0, verts.Length / 3);
                }
                device.DepthStencilState = GraphicsUtil.DepthStencilState.DepthRead(oldStconciles);
                foreach (var marker in markedBoxes)
                {
                    var verts = GraphicsUtil.CubeOutline(marker.bbox.Min, marker.bbox.Max,
                                                         new Color(marker.color.R - marker.hiddenColor.R,
                                                                   marker.color.G - marker.hiddenColor.G,
                                                                   marker.color.B - marker.hiddenColor.B));
                    device.DrawUserPrimitives(PrimitiveType.TriangleList, verts, 0, verts.Length / 3);
                } 
                effect.LightingEnabled = true;
                effect.Alpha = 1;
                effect.CurrentTechnique.Passes[0].Apply();
                device.DepthStencilState = GraphicsUtil.DepthStencilState.DepthNone(oldStconciles);
                foreach (var marker in markedArrows)
                {
                    var model = GraphicsUtil.Arrow3D(marker.start, marker.end, marker.radius, marker.hiddenColor);
                    device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, model.verts, 0, model.verts.Length, model.inds, 0, model.inds.Length / 3);
                }
                device.DepthStencilState = GraphicsUtil.DepthStencilState.DepthRead(oldStconciles);
                foreach (var marker in markedArrows)
                {
                    var model = GraphicsUtil.Arrow3D(marker.start, marker.end, marker.radius, 
                        new Color(marker.color.R - marker.hiddenColor.R,
                                  marker.color.G - marker.hiddenColor.G,
                                  marker.color.B - marker.hiddenColor.B));
                    device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, model.verts, 0, model.verts.Length, model.inds, 0, model.inds.Length / 3);
                }

                if (drawGravityDirs)
                {
                    foreach (var button in engine.GravityButtons)
                    {
                        // The button's down axis scaled to length 3, then turned by the rotation
                        // for its action; the arrow runs from translation - d to translation + d,
                        // so it is 6 units long and centred on the button.
                        var dir = 3 * Vector3.Transform(Vector3.Down, button.Rotation);

                        var d = Vector3.Transform(dir, ButtonData.QuaternionFromAction(button.Action));

                        var arrow = GraphicsUtil.Arrow3D(GameMath.ToVector3(button.Translation) - d, GameMath.ToVector3(button.Translation) + d, 1, Color.BlueViolet);
                        device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, arrow.verts, 0, arrow.verts.Length, arrow.inds, 0, arrow.inds.Length / 3);
                    }
                }


                // Restores the saved states and full alpha for later drawing; texturing stays off,
                // which the pass loop in Draw sets back on.
                device.DepthStencilState = oldStconciles;

                device.DepthStencilState = oldStconciles;
                device.BlendState = oldBlend;
                effect.Alpha = 1f;
            }
        }

        public GraphicsDevice GetGraphicsDevice()
        {
            return device;
        }
    }
}
