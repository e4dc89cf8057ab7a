/*
 * Draws a wood-grain texture into a static render target: an orange clear, then TEXDIM * 20
 * horizontal lines of random start, length and shade. A line that runs past the right edge is
 * drawn again shifted left, so the texture tiles horizontally. All state is static, so each
 * instance only exposes the shared texture, and Update regenerates it when the target's content is
 * lost.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.Framework.Graphics;

namespace AlriVik.SOLVEDOR.Graphics.TexGen
{
    class Wood : IProceduralTexture
    {
        static RenderTarget2D texture;
        static GraphicsDevice graphicsDevice;
        static int TEXDIM;

        static void generate()
        {
            // Mipmapped color target with no depth buffer; a new target is created on every
            // regeneration, and the one it replaces is released.
            texture?.Dispose();
            texture = new RenderTarget2D(graphicsDevice, TEXDIM, TEXDIM, true, SurfaceFormat.Color, DepthFormat.None);
            graphicsDevice.SetRenderTarget(texture);
            graphicsDevice.Clear(new Color(240, 120, 0));
            PrimitiveLineBatch lbatch = new PrimitiveLineBatch(graphicsDevice);
            Random rand = new Random();
            lbatch.Begin();
            for (int k = 0; k < TEXDIM * 20; k++)
            {
                // Random.Next throws when the lower bound exceeds the upper, so TEXDIM must be at
                // least 40; at 40, every line is 32 long.
                int len = rand.Next(32, TEXDIM * 4 / 5);
                int hue = rand.Next(180, 255);
                Vector3 v = new Vector3(rand.Next(TEXDIM), rand.Next(TEXDIM), 0);
                Vector3 u = new Vector3(len, 0, 0);
                // The hue runs from 180 to 254 with green at half of it, so 200 gives (200, 100,
                // 0).
                Color col = new Color(hue, hue/2, 0);
                lbatch.DrawLine(v, v + u, col);
                if (v.X < 0)
                {
                    v.X = v.X + TEXDIM;
                    lbatch.DrawLine(v, v + u, col);
                }
                else if (v.X + len > TEXDIM)
                {
                    v.X = v.X - TEXDIM;
                    lbatch.DrawLine(v, v + u, col);
                }

            }
            lbatch.End();
            graphicsDevice.SetRenderTarget(null);
        }

        public override Texture2D GetTexture()
        {
            return texture;
        }

        private Wood(GraphicsDevice g, int dim)
        {
            TEXDIM = dim;
            graphicsDevice = g;
            generate();
        }

        private static PreferredBounds pb = new PreferredBounds(0.5f, -0.5f, 1.5f, 0.5f, -0.5f, 0.5f, 0.5f, 1.5f);
        public override PreferredBounds GetPreferredBounds()
        {
            return pb;
        }

        static Wood staticInstance = null;
        public static IProceduralTexture GetInstance(GraphicsDevice g, int dim)
        {
            // This checks the static texture, not the instance, and a new instance regenerates the
            // shared texture for every holder.
            if (texture == null || TEXDIM != dim) staticInstance = new Wood(g, dim);
            return staticInstance;
        }

        public override void Update()
        {
            if (texture.IsContentLost) generate();
        }
    }
}
