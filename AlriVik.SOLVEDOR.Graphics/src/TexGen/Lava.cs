/*
 * Animates a lava texture by redrawing soft particle blobs into a render target on every Update.
 * Generate builds each particle once, as its own vertex and index buffers plus a random position
 * and velocity; the last DARKCOUNT particles are black and the rest are orange. Update draws the
 * orange particles additively and the dark ones alpha-blended, and draws shifted copies of
 * particles near an edge so the texture tiles. It then moves every particle and wraps its
 * position. The effect and the particle array are static, so a new instance replaces them for any
 * older instance too.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace AlriVik.SOLVEDOR.Graphics.TexGen
{
    class Lava : IProceduralTexture
    {
        const int DARKCOUNT = 150;
        const int BASEALPHA = 12;
        /// <summary>
        /// The constructor overwrites this with dim * 25 / 8, for example 800 for a 256 texture;
        /// when the result is 150 or less, every particle falls in the dark group.
        /// </summary>
        int PARTICLECOUNT = 200 * 8;

        GraphicsDevice graphicsDevice;
        RenderTarget2D lavaTexture;
        Matrix worldMatrix;
        static BasicEffect effect;

        /// <summary>
        /// One blob: its GPU buffers, its pixel position, its per-update step, and radius, the
        /// largest ring radius, which decides when it overlaps an edge.
        /// </summary>
        public struct LavaParticle
        {
            public VertexBuffer vertexBuffer;
            public IndexBuffer indexBuffer;
            public Vector3 position;
            public Vector3 velocity;
            public double radius;
        };

        static LavaParticle[] lavaParticles;
        const int SPEED = 1;
        int DIMENSION;

        private bool initialized = false;

        private Lava(GraphicsDevice g, int dim)
        {
            graphicsDevice = g;
            DIMENSION = dim;
            PARTICLECOUNT = dim * 25 / 8;
            Generate();
        }

        private static PreferredBounds pb = new PreferredBounds(0, 0, 0, 1, 1, 0, 1, 1);
        public override PreferredBounds GetPreferredBounds()
        {
            return pb;
        }

        void Generate()
        {
            lavaTexture = new RenderTarget2D(graphicsDevice, DIMENSION, DIMENSION, true, SurfaceFormat.Color, DepthFormat.None);
            effect = new BasicEffect(graphicsDevice);
            effect.VertexColorEnabled = true;
            graphicsDevice.BlendState = BlendState.Additive;
            Random rand = new Random();
            lavaParticles = new LavaParticle[PARTICLECOUNT];
            for (int k = 0; k < lavaParticles.Length; k++)
            {
                // Each particle has 8 to 13 vertices: vertex 0 is the center, the middle vertices
                // form the ring, and the last repeats ring vertex 1 to close the shape.
                VertexPositionColor[] pnts = new VertexPositionColor[rand.Next(8, 14)];
                pnts[0].Position = Vector3.Zero;
                int npoints = pnts.Length - 2;
                // Ring angles run from 0 at i = 0 to 2π at i = npoints - 1; with 6 ring points
                // quadlen is 2.5 and the angles step by 0.4π.
                double quadlen = (npoints - 1) / 2.0;
                double radius = BASEALPHA + 28 * rand.NextDouble();
                int hue = rand.Next(0, 240);
                // Orange centers have red 255, a random green of 0 to 239 and alpha 12; dark
                // centers are black with alpha 30.
                pnts[0].Color = k < lavaParticles.Length - DARKCOUNT ? new Color(255, hue, 0, BASEALPHA) : new Color(0, 0, 0, 30);
                for (int i = 0; i < npoints; i++)
                {
                    double radordered = radius + 2*rand.NextDouble();
                    double ang = i / quadlen * Math.PI;
                    pnts[i + 1].Position = new Vector3((float)(radordered * Math.Cos(ang)), (float)(radordered * Math.Sin(ang)), 0.0f);
                    // Ring vertices have alpha 0, so each blob fades from its center to its rim.
                    pnts[i+1].Color = k < lavaParticles.Length - DARKCOUNT ? new Color(255, hue + rand.Next(15), 0, 0) : new Color(0, 0, 0, 0);
                    // radius starts at 0 in the new array and ends as the largest jittered ring
                    // radius, which lies between 12 and 42.
                    if (radordered > lavaParticles[k].radius) lavaParticles[k].radius = radordered;
                }
                pnts[pnts.Length - 1].Color = pnts[1].Color;
                pnts[pnts.Length - 1].Position = pnts[1].Position;
                lavaParticles[k].vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionColor), pnts.Length, BufferUsage.WriteOnly);
                lavaParticles[k].vertexBuffer.SetData(pnts);
                // Indices alternate the center with each ring vertex: 0,1,0,2,…,0,npoints+1. Read
                // as a triangle strip, every other triangle repeats vertex 0 and is degenerate,
                // and the rest, (1,0,2), (2,0,3) and so on, form a fan around the center.
                short[] indcs = new short[2 + 2 * npoints];
                for (int i = 0; i < indcs.Length; i += 2)
                {
                    indcs[i] = 0;
                    indcs[i + 1] = (short)(i / 2 + 1);
                }
                lavaParticles[k].indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indcs.Length, BufferUsage.WriteOnly);
                lavaParticles[k].indexBuffer.SetData(indcs);
                lavaParticles[k].position = new Vector3(rand.Next(0, DIMENSION), rand.Next(0, DIMENSION), 0.0f);
                double angle = rand.NextDouble() * 360;
                // The velocity has length SPEED, so each particle moves one pixel per Update.
                lavaParticles[k].velocity = new Vector3((float)Math.Cos(angle) * SPEED, (float)Math.Sin(angle) * SPEED, 0);

            }
            // Renders the first frame at once, so GetTexture has content straight after
            // construction.
            Update();

        }

        /// <summary>
        /// The caller must already have bound the particle's vertex and index buffers. Only the
        /// translation of worldMatrix is replaced, and the pass is reapplied so the new World takes
        /// effect.
        /// </summary>
        void drawCurrentPrimitiveAt(Vector3 position, int vertexCount, int primitiveCount)
        {
            worldMatrix.Translation = position;
            effect.World = worldMatrix;
            effect.CurrentTechnique.Passes[0].Apply();

            // primitiveCount is passed as IndexCount - 1. With a strip of n indices, n - 2
            // triangles can actually be drawn, so one fewer is drawn.
            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, vertexCount, 0, primitiveCount - 1);
        }

        public override void  Update()
        {
            initialized = true;
            graphicsDevice.SetRenderTarget(lavaTexture);
            graphicsDevice.Clear(Color.DarkRed);
            // The orthographic projection maps 0..DIMENSION onto the target with y growing
            // downward, so particle positions are texture pixels.
            var proj = effect.Projection = Matrix.CreateOrthographicOffCenter(0, DIMENSION, DIMENSION, 0, 1.0f, 100.0f);
            effect.TextureEnabled = false;
            effect.VertexColorEnabled = true;
            graphicsDevice.BlendState = BlendState.Additive;
            effect.CurrentTechnique.Passes[0].Apply();
            worldMatrix = Matrix.CreateTranslation(Vector3.Zero);
            effect.World = worldMatrix;

            effect.View = Matrix.CreateLookAt(new Vector3(0, 0, 1), Vector3.Zero, Vector3.Up);
            effect.Projection = proj;
            

            bool isXLess, isXMore, isYLess, isYMore;
            for (int k = 0; k < lavaParticles.Length; k++)
            {
                // Particles are ordered orange first and dark last, so one switch is enough:
                // orange blobs add light, and dark ones blend over them and darken.
                if (k == lavaParticles.Length - DARKCOUNT)
                {
                    graphicsDevice.BlendState = BlendState.AlphaBlend;
                }
                graphicsDevice.SetVertexBuffer(lavaParticles[k].vertexBuffer);
                graphicsDevice.Indices = lavaParticles[k].indexBuffer;
                drawCurrentPrimitiveAt(lavaParticles[k].position, lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                // A particle within its radius of an edge spills past it, so copies shifted by
                // ±DIMENSION fill the opposite side. With DIMENSION 256, x = 10 and radius 30, a
                // copy at x = 266 shows the blob's left part at the right edge.
                isXLess = lavaParticles[k].position.X < lavaParticles[k].radius;
                isXMore = lavaParticles[k].position.X > DIMENSION - lavaParticles[k].radius;
                isYLess = lavaParticles[k].position.Y < lavaParticles[k].radius;
                isYMore = lavaParticles[k].position.Y > DIMENSION - lavaParticles[k].radius;
                if( isXLess)
                {
                    drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(DIMENSION, 0, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                    // Near a corner, the diagonal and vertical copies are drawn as well as the
                    // horizontal one.
                    if (isYLess)
                    {
                        drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(DIMENSION, DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                        drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(0, DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                    }
                    else if (isYMore)
                    {
                        drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(DIMENSION, -DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                        drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(0, -DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                    }
                }
                else if (isXMore)
                {
                    drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(-DIMENSION, 0, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                    if (isYLess)
                    {
                        drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(0, DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                        drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(-DIMENSION, DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                    }
                    else if (isYMore)
                    {
                        drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(0, -DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                    }
                    drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(-DIMENSION, -DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                }
                else if (isYLess)
                {
                    drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(0, DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                }
                else if (isYMore)
                {
                    drawCurrentPrimitiveAt(lavaParticles[k].position + new Vector3(0, -DIMENSION, 0), lavaParticles[k].vertexBuffer.VertexCount, lavaParticles[k].indexBuffer.IndexCount - 1);
                }
                // The particle moves, then wraps into 0..DIMENSION. A one-pixel step needs at most
                // one correction per axis, so x = -0.6 becomes 255.4 with DIMENSION 256.
                lavaParticles[k].position += lavaParticles[k].velocity;
                if (lavaParticles[k].position.X < 0) lavaParticles[k].position.X += DIMENSION;
                if (lavaParticles[k].position.Y < 0) lavaParticles[k].position.Y += DIMENSION;
                if (lavaParticles[k].position.X > DIMENSION) lavaParticles[k].position.X -= DIMENSION;
                if (lavaParticles[k].position.Y > DIMENSION) lavaParticles[k].position.Y -= DIMENSION;

            }

            // Leaves the device alpha blending and drawing to the back buffer for whatever renders
            // next.
            graphicsDevice.BlendState = BlendState.AlphaBlend;
            graphicsDevice.SetRenderTarget(null);
        }

        public override Texture2D GetTexture()
        {
            return lavaTexture;
        }

        static Lava staticInstance = null;
        public static IProceduralTexture GetInstance(GraphicsDevice g, int dim)
        {
            // The cached instance is rebuilt only when the dimension changes, which also replaces
            // the static effect and particles.
            if (staticInstance == null || staticInstance.DIMENSION != dim) staticInstance = new Lava(g, dim);
            return staticInstance;
        }
    }
}
