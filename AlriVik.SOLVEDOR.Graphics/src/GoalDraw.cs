/*
 * Renders a goal marker as a cloud of 256 glowing hexagons that face the camera and orbit a point
 * on randomly sized spheres. Construction seeds each particle's radius, angular position and
 * drift. Update advances every particle and rebuilds all hexagon vertices around the given
 * location, turned toward the player. It uploads them into vertex and index buffers that it
 * creates on its first call. Draw renders those buffers with additive blending, optionally
 * outlines a box in blue, and then restores the saved depth and rasterizer state while setting
 * alpha blending and texturing on; it has nothing to render until Update has run once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.GameCore;

namespace AlriVik.SOLVEDOR.Graphics
{
    class GoalDraw
    {
        readonly IGameEngine engine;
        VertexBuffer goalVertices;
        IndexBuffer goalIndices;
        GraphicsDevice device;
        BasicEffect effect;

        public GoalDraw(IGameEngine gengine, GraphicsDevice graphicsDevice, BasicEffect eff)
        {
            device = graphicsDevice; engine = gengine;
            effect = eff;
            Init();
        }

        /// <summary>
        /// One particle on a sphere around the goal centre; the Tilt setter recomputes position
        /// from radius, so radius must be assigned before Tilt, as Init does.
        /// </summary>
        private struct goalParticle
        {
            public double radius;
            public Vector3 position;
            Vector2 tilt;
            public Vector2 spin;
            /// <summary>
            /// Treats X as azimuth and Y as polar angle and converts them to Cartesian coordinates:
            /// radius 2 with X = 0 and Y = π/2 gives position (2, 0, 0).
            /// </summary>
            public Vector2 Tilt
            {
                set
                {
                    tilt = value;
                    double a = tilt.X;
                    double b = tilt.Y;
                    double c = Math.Sin(b);
                    position = new Vector3(
                            (float)(radius * Math.Cos(a) * c),
                            (float)(radius * Math.Sin(a) * c),
                            (float)(radius * Math.Cos(b)));
                }

                get { return tilt; }
            }
            /// <summary>
            /// Picks a drift of 0.05 to 0.15 radians per Update in a random direction; the sine
            /// part goes to the azimuth and the cosine part to the polar angle.
            /// </summary>
            public void SetRandomSpin(Random r)
            {
                double scale = 0.05 + 0.1 * r.NextDouble();
                double angle = (r.NextDouble()) * Math.PI * 2;
                spin = new Vector2((float)(scale * Math.Sin(angle)), (float)(scale * Math.Cos(angle)));
            }
        }

        goalParticle[] goalParticles;

        private void Init()
        {

            if (goalParticles == null)
            {
                goalParticles = new goalParticle[256];
                Random r = new Random();
                const double g = 5;
                for (int i = 0; i < goalParticles.Length; i++)
                {
                    // The first 10 particles get radii in [2, 9.5), the next 16 in [0.25, 7.75)
                    // and the remaining 230 in [0.25, 4), giving a few wide outer orbits around a
                    // denser core.
                    goalParticles[i].radius = g * r.NextDouble() * (i < 26 ? 1.5 : 0.75) + (i < 10 ? 2 : 0.25);
                    goalParticles[i].Tilt = new Vector2((float)(r.NextDouble() * 2 * Math.PI), (float)(r.NextDouble() * 2 * Math.PI));
                    goalParticles[i].SetRandomSpin(r);
                }
            }

        }
        public void Update(Vector3 player, Vector3 playerUp, Vector3 playerForward, Vector3 location)
        {
            // The centre vertex is opaque and the rim vertices fully transparent, so each hexagon
            // fades from its middle outward.
            Color c1 = new Color(0, 200, 255, 0);
            Color c2 = new Color(100, 200, 255, 255);
            // Side length 1 gives a regular hexagon of circumradius 1, with rim points at (0, ±1)
            // and (±0.866, ±0.5), where 0.866 is √3/2.
            float cl = 1; float hcl = cl / 2; float hclr3 = hcl * (float)Math.Sqrt(3);
            // The billboard matrix turns the flat template to face the player and moves it to
            // location, so adding a particle's position afterward offsets the hexagon from that
            // centre.
            var billboard = Matrix.CreateBillboard(location, player, playerUp, playerForward);
            VertexPositionColor[] singleBunch = new VertexPositionColor[]{
                new VertexPositionColor(Vector3.Transform(new Vector3(0, 0, 0), billboard),c2),
                new VertexPositionColor(Vector3.Transform(new Vector3(0, -cl, 0), billboard),c1),
                new VertexPositionColor(Vector3.Transform(new Vector3(hclr3, -hcl, 0), billboard),c1),
                new VertexPositionColor(Vector3.Transform(new Vector3(hclr3, hcl, 0), billboard),c1),
                new VertexPositionColor(Vector3.Transform(new Vector3(0, cl, 0), billboard),c1),
                new VertexPositionColor(Vector3.Transform(new Vector3(-hclr3, hcl, 0), billboard),c1),
                new VertexPositionColor(Vector3.Transform(new Vector3(-hclr3, -hcl, 0), billboard),c1),
          };

            // Six triangles fan out from vertex 0 around the rim, and the last one closes back to
            // vertex 1.
            short[] oneBunch = new short[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 5, 0, 5, 6, 0, 6, 1 };

            // 256 particles × 7 vertices give 1792 vertices, and 256 × 18 give 4608 indices; the
            // highest index, 1791, fits in a 16-bit short.
            VertexPositionColor[] bunches = new VertexPositionColor[goalParticles.Length * singleBunch.Length];
            short[] shorts = new short[goalParticles.Length * oneBunch.Length];

            // The buffers are sized on the first call and reused; later calls overwrite them
            // through SetData with arrays of the same length.
            if (goalVertices == null)
            {
                goalVertices = new VertexBuffer(device, typeof(VertexPositionColor), bunches.Length, BufferUsage.WriteOnly);
                goalIndices = new IndexBuffer(device, IndexElementSize.SixteenBits, shorts.Length, BufferUsage.WriteOnly);
            }


            int i0 = 0, i1 = 0;
            for (int i = 0; i < goalParticles.Length; i++)
            {
                // The += goes through the getter and then the setter, so the position is
                // recomputed after each step; it acts on the array element in place, not on a
                // copy.
                goalParticles[i].Tilt += goalParticles[i].spin;
                // i0 is this particle's first vertex, so the template indices are shifted into its
                // block; for example, particle 2 uses vertices 14 to 20.
                for (int j = 0; j < oneBunch.Length; j++) shorts[i1++] = (short)(oneBunch[j] + i0);
                for (int j = 0; j < singleBunch.Length; j++)
                {
                    bunches[i0] = singleBunch[j];
                    bunches[i0].Position += goalParticles[i].position;
                    i0++;
                }
            }

            goalVertices.SetData(bunches);
            goalIndices.SetData(shorts);
        }
        public void Draw(EffectPass pass, Matrix world, Vector3 location, bool drawGoalBounds, BoundingBox bbox)
        {

            device.BlendState = BlendState.Additive;
            device.SetVertexBuffer(goalVertices);
            device.Indices = goalIndices;

            // Saved so that both can be put back at the end of Draw.
            DepthStencilState oldDSS = device.DepthStencilState; RasterizerState oldRS = device.RasterizerState;

            device.DepthStencilState = GraphicsUtil.DepthStencilState.DepthRead(oldDSS);
            // With no culling, each hexagon stays visible whichever way its triangles are wound.
            device.RasterizerState = RasterizerState.CullNone;

            // Vertex colours carry the glow with lighting and texturing off, and the 0.45 alpha
            // dims the whole cloud.
            effect.Alpha = 0.45f;
            effect.LightingEnabled = false;
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;
            effect.TextureEnabled = false;
            effect.CurrentTechnique.Passes[0].Apply();

            // Nothing is drawn until the first Update has created the buffers.
            if (goalVertices != null)
                device.DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, goalVertices.VertexCount, 0, goalIndices.IndexCount / 3);

            // World is set only for the bounds outline, after the particles have already been
            // drawn.
            effect.Alpha = 1;
            effect.World = world;
            effect.CurrentTechnique.Passes[0].Apply();

            if (drawGoalBounds)
            {
                VertexPositionColor[] verts = GraphicsUtil.CubeOutline(bbox.Min, bbox.Max, Color.Blue);
                device.DrawUserPrimitives(PrimitiveType.TriangleList, verts, 0, verts.Length / 3);
            }

            // Blend state and texturing are set to these fixed values rather than to what was
            // found on entry; only depth and rasterizer state are restored from the saved copies.
            effect.TextureEnabled = true;
            device.BlendState = BlendState.AlphaBlend;
            device.DepthStencilState = oldDSS;
            device.RasterizerState = oldRS;


        }
    }
}
