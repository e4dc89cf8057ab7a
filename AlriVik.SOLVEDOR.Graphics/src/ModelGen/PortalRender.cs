/*
 * Renders portals and their effects. For each static portal it draws what is seen through both
 * ends: a colored disk is stenciled over each end's surface, the camera is moved through the
 * linked end, and the world is redrawn through the graphics engine inside that stencil. The static
 * nests counter rises on entry to DrawLinkedPortals and falls on exit, so a re-entry during
 * graphicsEngine.Draw counts as a deeper level. The static player pose fields carry the moved
 * camera down those levels. At the deepest allowed level, the previous frame's texture is pasted
 * into the portal's screen area instead of redrawing the world. Separate static particle code
 * (Update, then DrawPortalParticles) animates a ring of quads around each end from one shared
 * vertex buffer, and debug helpers draw projected outlines, failure crosses, nest numbers and
 * per-level draw counts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.GameState;
using AlriVik.SOLVEDOR.GameCore;

namespace AlriVik.SOLVEDOR.Graphics.ModelGen {
    internal class PortalRender {
        /// <summary>
        /// Segments per half-turn of the portal disk: incr is Pi/30, so PortalDiskVerts produces 60
        /// rim vertices. The same value sets the spread of randvel.
        /// </summary>
        private const int precision = 30;
        private const float incr = MathHelper.Pi / precision;
        /// <summary>
        /// Minimum camera-to-portal-centre distance for the screen-bounds test in renderPortal;
        /// randvel also adds it to the denominator, so particle velocities fall between 1/45 and
        /// 1/15.
        /// </summary>
        private const float scissorDistanceEpsilon = 15;
        private const float plate_radius = 2.5f;
        /// <summary>
        /// Portal Colors
        /// </summary>
        /// <param name="col">A DataContracts.StaticPortalData.StaticPortalColor value.</param>
        /// <returns>A corresponding color value</returns>
        private static Color portalColor(DataContracts.StaticPortalData.StaticPortalColor col) {
            // Maps each named static portal color to the XNA color of the same name; any other
            // value draws black.
            switch (col) {
                case DataContracts.StaticPortalData.StaticPortalColor.Blue:
                    return Color.Blue;
                case DataContracts.StaticPortalData.StaticPortalColor.Green:
                    return Color.Green;
                case DataContracts.StaticPortalData.StaticPortalColor.Indigo:
                    return Color.Indigo;
                case DataContracts.StaticPortalData.StaticPortalColor.Pink:
                    return Color.Pink;
                case DataContracts.StaticPortalData.StaticPortalColor.Red:
                    return Color.Red;
                case DataContracts.StaticPortalData.StaticPortalColor.Yellow:
                    return Color.Yellow;
                default:
                    return Color.Black;
            }
        }
        /// <summary>
        /// Current recursion depth, shared by all instances because it is static. DrawLinkedPortals
        /// increments it on entry and decrements it on every exit, including the over-limit case,
        /// so the count stays balanced.
        /// </summary>
        static int nests = 0;
        /// <summary>
        /// Fill color of fullOrthoScreen, which is drawn into each portal's stencil region before
        /// the world is rendered through it.
        /// </summary>
        static Color skyColor = new Color(64, 64, 64); // default skybox color
        /// <summary>
        /// Screen-space outline (five projected corners) of each portal end from its latest
        /// world-rendering pass; the last-frame fallback uses it as texture coordinates into the
        /// previous frame.
        /// </summary>
        Dictionary<IStaticPortalEnd, Vector3[]> mostRecentArea = new Dictionary<IStaticPortalEnd,Vector3[]>();
        /// <summary>
        /// A two-triangle strip at z 1024, wider than the 1x1 orthographic volume that renderPortal
        /// sets up with far plane 1024, so it covers the whole stenciled area.
        /// </summary>
        static VertexPositionColor[] fullOrthoScreen = new VertexPositionColor[] {
            new VertexPositionColor(new Vector3(-1, 1, 1024f), skyColor),
            new VertexPositionColor(new Vector3(-1, -1, 1024f), skyColor),
            new VertexPositionColor(new Vector3(1, 1, 1024f), skyColor),
            new VertexPositionColor(new Vector3(1, -1, 1024f), skyColor)
        };
        Random rand = new Random();

        GraphicsDevice graphicsDevice;
        IGraphicsEngine graphicsEngine;
        AlriVik.SOLVEDOR.GameCore.IGameEngine physicsEngine;
        public readonly AlriVik.SOLVEDOR.GameCore.IStaticPortal portal;

        RenderTarget2D portalTarget;
        RenderTarget2D swapPortalTarget;

        /// <summary>
        /// Portal rendering workspace, and animated particles
        /// </summary>
        public PortalRender(GraphicsDevice g, IGraphicsEngine gengine, AlriVik.SOLVEDOR.GameCore.IGameEngine pengine,
            AlriVik.SOLVEDOR.GameCore.IStaticPortal p) {
            graphicsDevice = g;
            graphicsEngine = gengine;
            physicsEngine = pengine;
            portal = p;
            // Both targets are sized to the viewport at construction and carry a 24-bit depth and
            // 8-bit stencil buffer.
            portalTarget = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height,
                false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            swapPortalTarget = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height,
                false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // Clear this much-needed render target. It will be viewed the first time we venture into the portal,
            // and so we want it to look like a normal portal surface until it defines itself.
            graphicsDevice.SetRenderTarget(portalTarget);
            graphicsDevice.Clear(portalColor(portal.Color));
            graphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Builds a disk as an indexed triangle list. Vertex 0 is the centre in transparent white,
        /// followed by rim points spaced incr apart, each at center + sin(ang)*portalRadiusX +
        /// cos(ang)*portalRadiusY. The small epsilon in the loop bound keeps a point at 2*Pi from
        /// duplicating the one at 0.
        /// </summary>
        private static void PortalDiskVerts(Vector3 portalCenter, Vector3 normal, 
            Vector3 portalRadiusX, Vector3 portalRadiusY, Color col,
            out List<VertexPositionColor> verts, out List<short> inds) {
            verts = new List<VertexPositionColor>();
            inds = new List<short>();

            verts.Add(new VertexPositionColor(portalCenter, new Color(255, 255, 255, 0)));
            for (float ang = 0; ang < Math.PI * 2 - 0.0001; ang += incr) {
                Vector2 localVec = new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang));
                verts.Add(new VertexPositionColor(portalCenter + localVec.Y * portalRadiusX + localVec.X * portalRadiusY, col));
            }

            // Each triangle is (centre, i, next rim vertex), and the modulo wraps the last one.
            // With 60 rim vertices Count is 61, so i = 60 gives 1 + 60 % 60 = 1 and closes the
            // fan. Indices are shorts, so the vertex count must stay within short range.
            for (int i = 1; i < verts.Count; i++) {
                inds.Add(0);
                inds.Add((short)i);
                inds.Add((short)(1 + i % (verts.Count - 1)));
            }
        }

        #region PortalRecursionRendering

        /// <summary>
        /// Seeds the virtual camera from the physics player. Centre and eye both take the eye
        /// position, and up is the negated Down vector.
        /// </summary>
        private void DefaultPlayer() {
            playerCenterPos = physicsEngine.Player.EyePosition;
            playerEyePos = physicsEngine.Player.EyePosition;
            playerUp = -physicsEngine.Player.Down;
            playerForward = physicsEngine.Player.Forward;
        }

        /// <summary>
        /// The virtual camera for the current recursion level. renderPortal moves it through each
        /// portal it renders, and DrawLinkedPortals restores it after each end.
        /// </summary>
        static Vector3 playerEyePos;
        static Vector3 playerCenterPos;
        static Vector3 playerUp;
        static Vector3 playerForward;

        enum PortalSide { NEITHER, PORTAL1, PORTAL2 }

        PortalSide currentSide = PortalSide.NEITHER;
        
        /// <summary>
        /// Draw that for which we are looking through either end of the portal
        /// </summary>
        public void DrawLinkedPortals(GameTime gameTime, BasicEffect effect, EffectPass pass, Texture2D prevFrame) {
            // Pre-increment, then compare. With portalNests = 3, calls at depth 1 to 3 render and
            // a call at depth 4 only decrements. The last argument to renderPortal is nests <
            // portalNests, so the deepest level pastes the last frame instead of redrawing the
            // world.
            if (++nests <= DebugMode.portalNests) { // only draw so many times
                PortalSide cachedSide = currentSide;

                Quad port1 = portal.PortalEnd1.Surface;
                Quad port2 = portal.PortalEnd2.Surface;

                // Only the outermost call reads the live player; deeper calls keep the pose that
                // the enclosing renderPortal moved through its portal.
                if (nests <= 1) DefaultPlayer();

                // renderPortal overwrites the static pose, so it is snapshotted here and restored
                // after each end; without that, end 2 would be rendered from a camera already
                // moved through end 1.
                Vector3 currEye = playerEyePos;
                Vector3 currCenter = playerCenterPos;
                Vector3 currForward = playerForward;
                Vector3 currUp = playerUp;

                currentSide = PortalSide.PORTAL1;
                // Currently looking through portalEnd1
                renderPortal(gameTime,
                    effect, pass, portal.PortalEnd1, ref port1, ref port2, 
                    portal.PortalEnd1.Transformation, portal.PortalEnd2.Transformation, portalColor(portal.Color), 
                    prevFrame,
                    nests < DebugMode.portalNests);
                currentSide = cachedSide;
                playerUp = currUp;
                playerForward = currForward;
                playerEyePos = currEye;
                playerCenterPos = currCenter;

                currentSide = PortalSide.PORTAL2;
                // Currently looking through portalEnd2
                renderPortal(gameTime,
                    effect, pass, portal.PortalEnd2, ref port2, ref port1,
                    portal.PortalEnd2.Transformation, portal.PortalEnd1.Transformation, portalColor(portal.Color), 
                    prevFrame,
                    nests < DebugMode.portalNests);
                currentSide = cachedSide;
                playerUp = currUp;
                playerForward = currForward;
                playerEyePos = currEye;
                playerCenterPos = currCenter;
            }
            nests--;
        }

        /// <summary>
        /// Renders the opposite portal end through a portal we are looking at
        /// </summary>
        /// <param name="source">Source portal transformation</param>
        /// <param name="dest">Destination/Viewed portal transformation</param>
        private void renderPortal(GameTime gameTime, BasicEffect effect, EffectPass pass,
            IStaticPortalEnd sourcePortal, ref Quad sourceSurface, ref Quad destSurface,
            Matrix source, Matrix dest, Color col, Texture2D lastFrame, bool renderWorld) {

            // The caller's matrices are restored before returning, since the recursive world draw
            // and the fallback both replace them.
            Matrix oldWorld = effect.World;
            Matrix oldView = effect.View;
            Matrix oldProj = effect.Projection;

            // Corners in screen pixels, with depth in Z. A corner with depth under 1 marks the
            // portal as possibly visible. The min/max loop starts at index 1 because index 0 seeds
            // the bounds, and the repeated P1 at index 4 makes sure the first corner's depth is
            // still tested.
            Vector3[] projSurface = new Vector3[] {
                graphicsDevice.Viewport.Project(sourceSurface.P1, oldProj, oldView, oldWorld),
                graphicsDevice.Viewport.Project(sourceSurface.P2, oldProj, oldView, oldWorld),
                graphicsDevice.Viewport.Project(sourceSurface.P3, oldProj, oldView, oldWorld),
                graphicsDevice.Viewport.Project(sourceSurface.P4, oldProj, oldView, oldWorld),
                graphicsDevice.Viewport.Project(sourceSurface.P1, oldProj, oldView, oldWorld)
                // repeat start to end for line loop
            };

            Plane surfPlane = new Plane(sourceSurface.P1, sourceSurface.P2, sourceSurface.P4);

            // Distance from the eye to the surface's plane (used for isClose), and distance from
            // the camera centre to the surface's centre (used for scissoring and the depth-test
            // choice).
            float distPlayerToPortal = GameMath.DistanceBetween(surfPlane, playerEyePos);
            float distCameraToPortal = Vector3.Distance(sourceSurface.GetCenter(), playerCenterPos);

            // Which side of the screen the portal bounds in
            Vector2 pMin = new Vector2(projSurface[0].X, projSurface[0].Y);
            Vector2 pMax = new Vector2(projSurface[0].X, projSurface[0].Y);

            bool facingTarget = false;

            for (int i = 1; i < projSurface.Length; i++) {
                if (projSurface[i].X < pMin.X)
                    pMin.X = projSurface[i].X;
                if (projSurface[i].Y < pMin.Y)
                    pMin.Y = projSurface[i].Y;
                if (projSurface[i].X > pMax.X)
                    pMax.X = projSurface[i].X;
                if (projSurface[i].Y > pMax.Y)
                    pMax.Y = projSurface[i].Y;
                if (projSurface[i].Z < 1)
                    facingTarget = true;
            }

            if (!facingTarget) // never seen in the first place
                return;

            // NaN bounds cannot be scissored, so this level stops after drawing a debug marker.
            if (float.IsNaN(pMin.X) || float.IsNaN(pMin.Y) || float.IsNaN(pMax.X) || float.IsNaN(pMax.Y)) {
                DrawDebugView(effect, pass, projSurface, pMin, pMax, new Rectangle(), nests, true, DebugFailureType.SCREENNAN);
                return;
            }

            // Requires the camera to be more than 15 units from the portal centre and the screen
            // bounds to overlap the current scissor rectangle. If the camera is close, rendering
            // continues with actuallyFacing false, which later leaves the scissor unchanged and
            // records SCISSORFAIL.
            bool actuallyFacing = distCameraToPortal > scissorDistanceEpsilon && // too close to the near clip plane
                !(pMin.X > graphicsDevice.ScissorRectangle.X + graphicsDevice.ScissorRectangle.Width) &&
                !(pMax.X < graphicsDevice.ScissorRectangle.X) && // to one side
                !(pMin.Y > graphicsDevice.ScissorRectangle.Y + graphicsDevice.ScissorRectangle.Height) &&
                !(pMax.Y < graphicsDevice.ScissorRectangle.Y); // above/below
            if (!actuallyFacing && distCameraToPortal > scissorDistanceEpsilon) {
                DrawDebugView(effect, pass, projSurface, pMin, pMax, new Rectangle(), nests, true, DebugFailureType.NOFAIL);
                return;
            }

            // Render next portal
            // next transformation simulates boarding backside of the generating portal
            Matrix next = Matrix.Invert(source) * Matrix.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi) * dest;
            playerEyePos = Vector3.Transform(playerEyePos, next);
            playerForward = Vector3.TransformNormal(playerForward, next);
            playerUp = Vector3.TransformNormal(playerUp, next);
            // A fixed 45-degree projection with near 0.1 and far 1000 is used for every level,
            // rather than the caller's projection.
            Matrix trueProj =
                Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.PiOver4,
                    graphicsDevice.Viewport.AspectRatio, 0.1f, 1000);
            Matrix trueView = Matrix.CreateLookAt(
                playerEyePos,
                playerEyePos + playerForward,
                playerUp);

            // The portal is skipped only when a radius-5 sphere around its centre lies outside
            // both the current view frustum and the moved-through one.
            BoundingFrustum targetFrustum = new BoundingFrustum(oldView * oldProj);
            BoundingFrustum lookFrustum = new BoundingFrustum(trueView * trueProj);
            BoundingSphere portalRange = new BoundingSphere(sourceSurface.GetCenter(), 5); // diagonal of square is 4.24

            if (targetFrustum.Contains(portalRange) == ContainmentType.Disjoint &&
                lookFrustum.Contains(portalRange) == ContainmentType.Disjoint) {
                DrawDebugView(effect, pass, projSurface, pMin, pMax, new Rectangle(), nests, true, DebugFailureType.FRUSTUMCULL);
                return; // never getting in in the first place
            }

            // Build model.
            List<VertexPositionColor> portalDiskVerts;
            List<short> portalDiskInds;
            // The disk is centred on the source end's translation, with radii of half the P1-to-P2
            // and P1-to-P4 edges, so it spans the quad.
            PortalDiskVerts(
                source.Translation,
                source.Forward,
                (sourceSurface.P2 - sourceSurface.P1) / 2,
                (sourceSurface.P4 - sourceSurface.P1) / 2,
                col,
                out portalDiskVerts, out portalDiskInds);

            // innerNest is the enclosing level's stencil value: 0 at nests 1, 1 at nests 2.
            bool multi = nests > 1;
            bool isClose = distPlayerToPortal < 0.375f;
            ushort innerNest = (ushort)Math.Max(nests - 1, 0);

            effect.LightingEnabled = false;
            effect.TextureEnabled = false;
            effect.VertexColorEnabled = true;
            RasterizerState cachedRast = graphicsDevice.RasterizerState;

            DepthStencilState cachedDepthStencil = graphicsDevice.DepthStencilState;


            // Current depth buffer values are retained
            if (multi) {
                graphicsDevice.DepthStencilState = GraphicsUtil.DepthStencilState.StencilAddFrom(innerNest);
            } else {
                // clear stencil buffer for deepest nest
                graphicsDevice.Clear(ClearOptions.Stencil, Color.Transparent, 0, 0);
                graphicsDevice.DepthStencilState = GraphicsUtil.DepthStencilState.StencilWrite;
            }
            // Very near the portal (under 0.375 from its plane and under 9 from its centre), depth
            // testing is turned off for the disk. Otherwise a negative depth bias pulls it toward
            // the camera, growing with depth: nests 3 gives -0.0003.
            if (isClose && distCameraToPortal < 9) {
                graphicsDevice.DepthStencilState = GraphicsUtil.DepthStencilState.DepthNone(graphicsDevice.DepthStencilState);
            } else {
                graphicsDevice.RasterizerState = GraphicsUtil.Rasterizer(cachedRast.CullMode, cachedRast.FillMode,
                    multi ? -0.0001f * nests : -0.0001f, false);
            }
            effect.CurrentTechnique.Passes[0].Apply();
            // Two copies are kept: portalDiskVertsVerts stays at the portal, while
            // portalDiskVertsIterVertex is rewritten with offsets for the close-range copies.
            VertexPositionColor[] portalDiskVertsVerts = portalDiskVerts.ToArray();
            VertexPositionColor[] portalDiskVertsIterVertex = portalDiskVerts.ToArray();
            short[] portalDiskVertsInds = portalDiskInds.ToArray();

            // Counts the disk pixels that pass the depth and stencil tests; a count of zero later
            // skips everything rendered through this portal.
            OcclusionQuery q = new OcclusionQuery(graphicsDevice);
            q.Begin();

            /* Draw a few portal diskviews floating in front of the portal. If any part of those disks
             * is visible, theoretically, we should be able to see this portal directly from where we
             * are now.
             */
            for (int j = 0; j < 1; j++) {
                // If very close to the portal, repeat the draw operation a few times in funnel shape
                // to prevent entering pre-emptively.
                if (isClose) {
                    // Nine extra copies at offsets of 0.1 to about 0.9 along source.Backward. The
                    // float sum passes 1.0 after nine steps.
                    for (float n = 1f / 10; n < 1.0f; n += 0.1f) {
                        Vector3 add = n * source.Backward;
                        for (int i = 0; i < portalDiskVerts.Count; i++) {
                            portalDiskVertsIterVertex[i].Position = portalDiskVertsVerts[i].Position + add;
                        }
                        graphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList,
                            portalDiskVertsIterVertex, 0, portalDiskVertsIterVertex.Length,
                        portalDiskVertsInds, 0, portalDiskInds.Count / 3);
                    }
                }
                graphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList,
                    portalDiskVertsVerts, 0, portalDiskVertsVerts.Length, portalDiskVertsInds, 0,
                    portalDiskVertsInds.Length / 3);
                // The query ends after the first (and only) pass, so it covers the offset copies
                // and the main disk.
                if (j == 0) {
                    q.End();
                }
            }

            graphicsDevice.RasterizerState = cachedRast;

            // Allow rendering an alternate view here, separate from the blue disks.
            // prepare to render content that should only be seen in the skybox, fullscreen
            effect.World = Matrix.CreateTranslation(Vector3.Zero);
            effect.View = Matrix.CreateLookAt(new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 0));
            effect.Projection = Matrix.CreateOrthographic(1, 1, 1f, 1024);
            effect.CurrentTechnique.Passes[0].Apply();
            
            graphicsDevice.DepthStencilState = GraphicsUtil.DepthStencilState.DepthIncreaseFrom(innerNest);
            graphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleStrip,
                fullOrthoScreen, 0, 2);

            // Saved so this level's narrower scissor never reaches the caller.
            Rectangle cachedScissor = graphicsDevice.ScissorRectangle;

            DebugFailureType failureReason = DebugFailureType.NOFAIL;

            Rectangle scissorRect = new Rectangle();
            // Set up the scissor rectangle first, so that if we're not looking at it, we don't render
            if (actuallyFacing) {
                // Pixel bounds are floored and ceiled, then clamped to the current scissor.
                // Example: pMin.X = -20.3 and pMax.X = 700.6 with a cached scissor of 0..640 give
                // X = 0 and Width = 640. The result is used only if RectangleIn accepts it.
                scissorRect.X = (int)Math.Max(Math.Floor(pMin.X), cachedScissor.X);
                scissorRect.Y = (int)Math.Max(Math.Floor(pMin.Y), cachedScissor.Y);
                scissorRect.Width = (int)Math.Min(Math.Min(int.MaxValue, Math.Ceiling(pMax.X)), cachedScissor.X + cachedScissor.Width) - scissorRect.X;
                scissorRect.Height = (int)Math.Min(Math.Min(int.MaxValue, Math.Ceiling(pMax.Y)), cachedScissor.Y + cachedScissor.Height) - scissorRect.Y;

                if (GameMath.RectangleIn(scissorRect, cachedScissor)) {
                    graphicsDevice.ScissorRectangle = scissorRect;
                    graphicsDevice.RasterizerState = GraphicsUtil.EnableScissorTest(graphicsDevice.RasterizerState);
                } else {
                    failureReason = DebugFailureType.SCISSORRECTFAIL;
                    // out of bounds
                }
            } else {
                failureReason = DebugFailureType.SCISSORFAIL;
            }

            // Unless close, a plane through the destination surface (wound P4, P2, P1) is passed
            // with trueView and trueProj by ref to CreateArbClipPlane, which may change trueProj
            // before the world is drawn.
            if (!isClose) {
                Plane destViewPlane = new Plane(destSurface.P4, destSurface.P2, destSurface.P1);
                GraphicsUtil.CreateArbClipPlane(ref trueView, ref trueProj, ref destViewPlane);
            }

            while (!q.IsComplete) ; // wait for query to complete
            if (q.PixelCount > 0) {
                // Later drawing is gated by a stencil read against innerNest.
                graphicsDevice.DepthStencilState = GraphicsUtil.DepthStencilState.StencilReadFrom(innerNest);
                if (renderWorld) {
                    // Render world!
                    effect.Projection = trueProj;
                    effect.View = trueView;
                    effect.World = oldWorld;
                    // Records this end's outline only at shallow levels. With portalNests 5 and
                    // portalRepeats 2, only nests 1 and 2 record.
                    if(actuallyFacing && nests < DebugMode.portalNests - DebugMode.portalRepeats)
                        mostRecentArea[sourcePortal] = projSurface;
                    graphicsEngine.Draw(gameTime);
                    // nests is at least 1 here and below portalNests because renderWorld is true,
                    // so the index stays inside the array sized by ClearStats. ClearStats must run
                    // before the first portal is drawn.
                    stats[nests]++;
                } else {
                    // Render last frame

                    if (actuallyFacing && scissorRect.Height > 0 && scissorRect.Width > 0) {
                        effect.LightingEnabled = false;
                        effect.VertexColorEnabled = false;
                        effect.TextureEnabled = true;
                        effect.World = Matrix.CreateTranslation(Vector3.Zero);
                        effect.View = Matrix.CreateLookAt(Vector3.Backward, Vector3.Zero, new Vector3(0, 1, 0));
                        effect.Projection = Matrix.CreateOrthographicOffCenter(0, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 0, -1, 1);
                        effect.Texture = lastFrame;
                        effect.CurrentTechnique.Passes[0].Apply();

                        float framewidth = lastFrame.Width;
                        float frameheight = lastFrame.Height;

                        Vector3[] lastPoints;
                        if (mostRecentArea.ContainsKey(sourcePortal))
                            lastPoints = mostRecentArea[sourcePortal];
                        else
                            lastPoints = new Vector3[] {
                                new Vector3(0, 0, 0), new Vector3(0, frameheight, 0),
                                new Vector3(framewidth, frameheight, 0), new Vector3(framewidth, 0, 0) };

                        Color shade = new Color(10, 10, 10);
                        // Screen corners 1, 0, 2, 3 form the strip, each paired with the recorded
                        // point of the same index.
                        graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, new VertexPositionColorTexture[] {
                            new VertexPositionColorTexture(projSurface[1], shade, new Vector2(
                                MathHelper.Clamp(lastPoints[1].X / framewidth, 0, 1),
                                MathHelper.Clamp(lastPoints[1].Y / frameheight, 0, 1))),
                            new VertexPositionColorTexture(projSurface[0], shade, new Vector2(
                                MathHelper.Clamp(lastPoints[0].X / framewidth, 0, 1),
                                MathHelper.Clamp(lastPoints[0].Y / frameheight, 0, 1))),
                            new VertexPositionColorTexture(projSurface[2], shade, new Vector2(
                                MathHelper.Clamp(lastPoints[2].X / framewidth, 0, 1),
                                MathHelper.Clamp(lastPoints[2].Y / frameheight, 0, 1))),
                            new VertexPositionColorTexture(projSurface[3], shade, new Vector2(
                                MathHelper.Clamp(lastPoints[3].X / framewidth, 0, 1),
                                MathHelper.Clamp(lastPoints[3].Y / frameheight, 0, 1)))
                        }, 0, 2);
                    }
                }

            }
            // Releases the query and puts back the caller's scissor and matrices before redrawing
            // the disk for the outer view.
            q.Dispose();
            graphicsDevice.ScissorRectangle = cachedScissor;
            effect.Projection = oldProj;
            effect.View = oldView;
            effect.World = oldWorld;

            effect.TextureEnabled = false;
            effect.LightingEnabled = false;
            effect.VertexColorEnabled = true;
            // With alpha 0, the disk in the nested case leaves no color and is drawn only under
            // StencilSubtract, lowering this level's stencil marks before returning to the parent.
            effect.Alpha = 0;
            effect.CurrentTechnique.Passes[0].Apply();
            if (multi) {
                graphicsDevice.DepthStencilState = GraphicsUtil.DepthStencilState.StencilSubtract;
                // hide the curtain around!
                graphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList,
                    portalDiskVertsVerts, 0, portalDiskVertsVerts.Length, portalDiskVertsInds, 0,
                    portalDiskVertsInds.Length / 3);
            }
            effect.Alpha = 1;
            graphicsDevice.RasterizerState = cachedRast;
            effect.Projection = oldProj;
            effect.View = oldView;
            effect.World = oldWorld;
            // Finally the disk is drawn at full alpha with depth writing on, in the caller's view,
            // so it occupies the portal's place in the depth buffer. Its vertex colors run from
            // transparent at the centre to the portal color at the rim.
            graphicsDevice.DepthStencilState = GraphicsUtil.DepthStencilState.DepthWrite;
            graphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList,
                portalDiskVerts.ToArray(), 0, portalDiskVerts.Count, portalDiskInds.ToArray(), 0,
                portalDiskInds.Count / 3);
            graphicsDevice.DepthStencilState = cachedDepthStencil;

            // The debug view runs at the end of every level that got this far, with whichever
            // failure was recorded.
            DrawDebugView(effect, pass, projSurface, pMin, pMax, scissorRect, nests, true, failureReason);
        }

        /// <summary>
        /// Unpacks the failure code as a packed color, high byte red through low byte alpha, and
        /// draws the two diagonals of the projected quad (corners 0-2 and 1-3) as a cross.
        /// </summary>
        private void DrawDebugX(Vector3[] projectedSurface, DebugFailureType fail) {
            if (!DebugMode.renderPortalCulling) return;
            Color col = new Color((int)(((uint)fail >> 24) & 0xFF), (int)(((uint)fail >> 16) & 0xFF),
                (int)(((uint)fail >> 8) & 0xFF), (int)(((uint)fail >> 0) & 0xFF));
            graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, new VertexPositionColor[] {
                    new VertexPositionColor(projectedSurface[0], col),
                    new VertexPositionColor(projectedSurface[2], col),
                    new VertexPositionColor(projectedSurface[1], col),
                    new VertexPositionColor(projectedSurface[3], col),
                },
                    0, 2);
        }

        /// <summary>
        /// Each value is a packed RGBA color for DrawDebugX. DrawDebugView draws no cross for
        /// NOFAIL.
        /// </summary>
        enum DebugFailureType : uint {
            NOFAIL = 0,
            SCISSORFAIL = 0xFFFF00FF,
            SCISSORRECTFAIL = 0xC0FF00FF,
            SCISSOREMPTY = 0x00000000,
            WRONGSIDE = 0xC000C0FF,
            PROJECTIONFAIL = 0x00FF00FF,
            SCREENNAN = 0x00C0C0FF,
            FRUSTUMCULL = 0xFF0000FF
        }

        /// <summary>
        /// Draws in pixel space with culling and depth off: the projected outline in blue,
        /// optionally the bounding box in yellow, and the scissor in red, then the failure cross.
        /// The nest number appears near the scissor's corner, jittered up to 3 pixels by rand on
        /// each call. All device and effect state is restored afterwards.
        /// </summary>
        private void DrawDebugView(BasicEffect effect, EffectPass pass,
            Vector3[] projectedSurface, Vector2 pMin, Vector2 pMax, Rectangle scissor, int nestNum,
            bool drawBounds, DebugFailureType failure) {
            if (!DebugMode.renderPortalProjectedGeometry && !DebugMode.renderPortalNestNumber)
                return;

            RasterizerState cachedRast = graphicsDevice.RasterizerState;
            DepthStencilState cachedDepthStencil = graphicsDevice.DepthStencilState;
            Matrix cachedProj = effect.Projection;
            Matrix cachedView = effect.View;
            Matrix cachedWorld = effect.World;

            if (DebugMode.renderPortalProjectedGeometry) {
                effect.LightingEnabled = false;
                effect.VertexColorEnabled = true;
                effect.TextureEnabled = false;

                graphicsDevice.RasterizerState = RasterizerState.CullNone;
                graphicsDevice.DepthStencilState = DepthStencilState.None;

                effect.World = Matrix.CreateTranslation(Vector3.Zero);
                effect.View = Matrix.CreateLookAt(Vector3.Backward, Vector3.Zero, new Vector3(0, 1, 0));
                effect.Projection = Matrix.CreateOrthographicOffCenter(0, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 0, -1, 1);
                effect.CurrentTechnique.Passes[0].Apply();

                if (drawBounds) {
                    graphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, new VertexPositionColor[] {
                    new VertexPositionColor(projectedSurface[0], Color.Blue),
                    new VertexPositionColor(projectedSurface[1], Color.Blue),
                    new VertexPositionColor(projectedSurface[2], Color.Blue),
                    new VertexPositionColor(projectedSurface[3], Color.Blue),
                    new VertexPositionColor(projectedSurface[0], Color.Blue)
                }, 0, 4);
                    if (DebugMode.renderPortalProjectedExtrema) {
                        graphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, new VertexPositionColor[] {
                        new VertexPositionColor(new Vector3(pMin.X, pMin.Y, 0), Color.Yellow),
                        new VertexPositionColor(new Vector3(pMax.X, pMin.Y, 0), Color.Yellow),
                        new VertexPositionColor(new Vector3(pMax.X, pMax.Y, 0), Color.Yellow),
                        new VertexPositionColor(new Vector3(pMin.X, pMax.Y, 0), Color.Yellow),
                        new VertexPositionColor(new Vector3(pMin.X, pMin.Y, 0), Color.Yellow)
                    }, 0, 4);
                    }

                    Vector2 posMin = new Vector2(scissor.X, scissor.Y);
                    Vector2 posMax = new Vector2(scissor.Width, scissor.Height) + posMin;

                    graphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, new VertexPositionColor[] {
                    new VertexPositionColor(new Vector3(posMin.X, posMin.Y, 0), Color.Red),
                    new VertexPositionColor(new Vector3(posMax.X, posMin.Y, 0), Color.Red),
                    new VertexPositionColor(new Vector3(posMax.X, posMax.Y, 0), Color.Red),
                    new VertexPositionColor(new Vector3(posMin.X, posMax.Y, 0), Color.Red),
                    new VertexPositionColor(new Vector3(posMin.X, posMin.Y, 0), Color.Red)
                }, 0, 4);
                }

                if (failure != DebugFailureType.NOFAIL) {
                    DrawDebugX(projectedSurface, failure);
                }
            }
            if (DebugMode.renderPortalNestNumber) {
                if (dspb == null) dspb = new SpriteBatch(graphicsDevice);
                dspb.Begin();
                dspb.DrawString(DebugMode.debugFont, nestNum.ToString(),
                    scissor.Location.ToVector2() - new Vector2(5, 5) + GameMath.NextUnitVector2(rand) * 3, Color.Red);
                dspb.End();
            }

            graphicsDevice.RasterizerState = cachedRast;
            graphicsDevice.DepthStencilState = cachedDepthStencil;
            effect.Projection = cachedProj;
            effect.View = cachedView;
            effect.World = cachedWorld;
        }
        #endregion
        #region Statistics
        /// <summary>
        /// Per-level counts of world renders. The array is static and recreated by ClearStats with
        /// portalNests entries.
        /// </summary>
        static int[] stats;
        public void ClearStats() {
            stats = new int[DebugMode.portalNests];
            for (int i = 0; i < DebugMode.portalNests; i++)
                stats[i] = 0;
        }
        SpriteBatch dspb;
        /// <summary>
        /// Prints one line per level. Counting happens only at nests 1 and above, so the L0 line
        /// stays zero and line Li reports level i.
        /// </summary>
        public void DrawStats() {
            if (!DebugMode.renderPortalDrawCount) return;
            string str = "";
            for (int i = 0; i < DebugMode.portalNests; i++) {
                str += "L" + i + " portals: " + stats[i] + "\n";
            }
            if (dspb == null) dspb = new SpriteBatch(graphicsDevice);
            dspb.Begin();
            dspb.DrawString(DebugMode.debugFont, str, new Vector2(5, 5), Color.LimeGreen);
            dspb.End();
        }
        #endregion
        /// <summary>
        /// Draws a single end's disk: its normal is the cross product of Right and Up, and the disk
        /// is moved 0.1 back along that normal, with radii of five times Right and Up. Culling is
        /// off so both faces show.
        /// </summary>
        public static void DrawUnmatchedPortal(GraphicsDevice g, BasicEffect effect, EffectPass pass,
            IDynamicPortalEnd end, Color c) {
            effect.LightingEnabled = false;
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;
            RasterizerState cachedRast = g.RasterizerState;
            g.RasterizerState = RasterizerState.CullNone;
            effect.CurrentTechnique.Passes[0].Apply();
            List<VertexPositionColor> portalDiskVerts;
            List<short> portalDiskInds;
            Vector3 pos2 = end.Transformation.Translation, pos = Vector3.Cross(end.Transformation.Right, end.Transformation.Up);
            pos.Normalize();
            PortalDiskVerts(pos2 - pos * 0.1f, pos,
                end.Transformation.Right * 5, end.Transformation.Up * 5, c, out portalDiskVerts, out portalDiskInds);
            g.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList,
                portalDiskVerts.ToArray(), 0, portalDiskVerts.Count, portalDiskInds.ToArray(), 0,
                portalDiskInds.Count / 3);
            g.RasterizerState = cachedRast;
        }
        #region Particle
        /// <summary>
        /// Changed by Update when DebugMode.portalDesiredParticles differs, which also reallocates
        /// particles, verts and inds.
        /// </summary>
        static int numParticles = 300;
        static float partWidth = 0.5f, partHeight = 0.1f;

        // Stores a huge array of particle vertex data. It needs to be regenerated every frame
        // because particles are in orbital motion and shifting relative to their portal position
        // - it's still very fast to regenerate
        // Not asynchronous because graphics device isn't threadsafe and no other way around it
        static VertexPositionColor[] verts = new VertexPositionColor[numParticles * 4];
        /// <summary>
        /// Six indices per particle, for two triangles over its four vertices. The counters in
        /// Update are shorts, so the index buffer stays in range only up to 5461 particles (6 ×
        /// 5461 = 32766).
        /// </summary>
        static short[] inds = new short[numParticles * 6];
        static Random partRand = new Random();
        /// <summary>
        /// Heading in radians, from 0.05 to just under Pi/4 + 0.05. Its sine shrinks the radius and
        /// its cosine advances the angle, so each particle spirals inward.
        /// </summary>
        static float randdir() {
            return (float)(partRand.NextDouble() * MathHelper.PiOver4 + 0.05f);
        }

        static float randvel() {
            return 1f / ((scissorDistanceEpsilon) + (float)(precision * partRand.NextDouble()));
        }
        /// <summary>
        /// Particles start on a ring with R between 4 and 6. Alpha is a tent over R: 1 at R = 5 and
        /// 0 at R = 4 or 6. Example: R = 4.5 clamps to 0.5, minus 1 is -0.5, and 1 - 0.5 = 0.5.
        /// </summary>
        class Part {
            public float Alpha {
                get {
                    return 1 - (float)Math.Abs(MathHelper.Clamp(R - 4, 0, 2) - 1);
                }
            }
            public float R = (float)(partRand.NextDouble() * 2 + 4);
            public float Theta = (float)(partRand.NextDouble() * MathHelper.TwoPi);
            public float Direction = randdir();
            /// <summary>
            /// Z offset of the quad, from 0 to 0.4, in the portal end's local space.
            /// </summary>
            public float Depth = (float)(partRand.NextDouble() * 0.4f);
            public float Velocity = randvel();
        }
        static Part[] particles = new Part[numParticles];
        /// <summary>
        /// Advances every particle one step and rebuilds the shared vertex and index arrays in
        /// place. It must run before DrawPortalParticles each frame for the quads to move.
        /// </summary>
        public static void Update() {
            // Regenerate entire vertex array every frame
            short vert = 0;
            short ind = 0;
            // Update total number of particles
            if (numParticles != DebugMode.portalDesiredParticles) {
                numParticles = DebugMode.portalDesiredParticles;
                particles = new Part[numParticles];
                verts = new VertexPositionColor[numParticles * 4];
                inds = new short[numParticles * 6];
            }
            for (int i = 0; i < numParticles; i++) {
                // A newly created slot gets only its Part here; its quad is written starting with
                // the next call.
                if (particles[i] == null) {
                    particles[i] = new Part();
                } else {
                    Part particle = particles[i];
                    // Dividing by R makes the radius shrink faster as the particle nears the
                    // centre, while the angle advances at a steady rate.
                    particle.R -= (float)Math.Sin(particle.Direction) * particle.Velocity / particle.R;
                    particle.Theta += (float)Math.Cos(particle.Direction) * particle.Velocity;
                    // Once R reaches 4 or less, Alpha is 0 and the slot is replaced. The quad
                    // written below still uses the old particle's values for this step.
                    if (particle.Alpha == 0) {
                        particles[i] = new Part();
                    }
                    float alpha = particle.Alpha;
                    float xx = (float)(particle.R * Math.Cos(particle.Theta));
                    float yy = (float)(particle.R * Math.Sin(particle.Theta));
                    // The quad is turned to the particle's direction of travel on the spiral.
                    double ang = particle.Direction + particle.Theta - MathHelper.PiOver2;
                    float cos = (float)Math.Cos(ang), sin = (float)Math.Sin(ang);
                    short cVert = vert;
                    float x;
                    // Corners at (±partWidth, ±partHeight) are rotated by ang. Alpha is set only
                    // where exactly one coordinate is negative, so vertices 1 and 2 are opaque and
                    // 0 and 3 are clear. Both triangles share the 1-2 diagonal, which gives a
                    // streak fading toward two corners.
                    foreach (float xxx in new float[] { partWidth, -partWidth }) {
                        x = xxx;
                        float y;
                        foreach (float yyy in new float[] { partHeight, -partHeight }) {
                            y = yyy;
                            verts[vert++] = new VertexPositionColor(new Vector3(
                                (float)(xx + x * cos + y * sin), (float)(yy - y * cos + x * sin), particle.Depth),
                                new Color(1, 1, 1, x < 0 ^ y < 0 ? alpha : 0));
                        }
                    }
                    inds[ind++] = cVert;
                    inds[ind++] = (short)(cVert + 1);
                    inds[ind++] = (short)(cVert + 2);
                    inds[ind++] = (short)(cVert + 1);
                    inds[ind++] = (short)(cVert + 2);
                    inds[ind++] = (short)(cVert + 3);
                }
            }
        }
        /// <summary>
        /// Both ends of a static portal share one color. A dynamic portal draws only while open,
        /// with end 1 in black and end 2 in white.
        /// </summary>
        public static void DrawPortalParticles(GraphicsDevice g, BasicEffect e, EffectPass p, Vector3 pposition,
            Vector3 pup, Vector3 pforward, IStaticPortal portal) {
            Color color = portalColor(portal.Color);
            DrawPortalParticles(g, e, p, pposition, pup, pforward, portal.PortalEnd1, color);
            DrawPortalParticles(g, e, p, pposition, pup, pforward, portal.PortalEnd2, color);
        }
        public static void DrawPortalParticles(GraphicsDevice g, BasicEffect e, EffectPass p, Vector3 pposition,
            Vector3 pup, Vector3 pforward, IDynamicPortal portal) {
            if (portal.IsOpen) {
                DrawPortalParticles(g, e, p, pposition, pup, pforward, portal.PortalEnd1,
                    DynamicPortalColorColor.GetColor(DynamicPortalColor.Black));
                DrawPortalParticles(g, e, p, pposition, pup, pforward, portal.PortalEnd2,
                    DynamicPortalColorColor.GetColor(DynamicPortalColor.White));
            }
        }
        /// <summary>
        /// The shared vertex buffer is drawn in the end's local space by setting World to its
        /// transformation. Additive blending, no culling and the DepthNone wrapper are applied, and
        /// all of them are restored afterwards.
        /// </summary>
        private static void DrawPortalParticles(GraphicsDevice g, BasicEffect e, EffectPass p,
            Vector3 viewPos, Vector3 viewUp, Vector3 viewForward, IPortalEnd portal, Color color) {

            Matrix cachedWorld = e.World;

            e.World = portal.Transformation;

            e.LightingEnabled = false;
            e.VertexColorEnabled = true;
            e.TextureEnabled = false;
            e.CurrentTechnique.Passes[0].Apply();
            for (int i = 0; i < verts.Length; i++) {
                // verts is shared by every portal end, and this loop overwrites its RGB each draw;
                // only alpha is kept, so it is recomputed from alpha each time. The +25 lifts dark
                // colours; the sum is an int, so a channel above 230 is clamped at 255.
                float alpha = (verts[i].Color.A / 255.0f);
                verts[i].Color = new Color((byte)(color.R * alpha) + 25, (byte)(color.G * alpha) + 25, (byte)(color.B * alpha) + 25, verts[i].Color.A);
            }
            RasterizerState cachedRast = g.RasterizerState;
            g.RasterizerState = RasterizerState.CullNone;
            DepthStencilState cachedDepth = g.DepthStencilState;
            g.DepthStencilState = GraphicsUtil.DepthStencilState.DepthNone(cachedDepth);
            BlendState cachedBlend = g.BlendState;
            g.BlendState = BlendState.Additive;
            g.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, verts,
                0, verts.Length, inds, 0, inds.Length / 3);
            e.World = cachedWorld;
            g.DepthStencilState = cachedDepth;
            g.RasterizerState = cachedRast;
            g.BlendState = cachedBlend;
        }
        #endregion

    }
}
