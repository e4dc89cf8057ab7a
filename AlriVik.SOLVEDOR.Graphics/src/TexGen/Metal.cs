/*
 * Generates a streaked texture by drawing many light-gray horizontal lines onto a dark gray render
 * target, then building mipmaps. One instance per size is cached, and Update rebuilds the texture
 * when the render target's content is lost.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.Framework.Graphics;

namespace AlriVik.SOLVEDOR.Graphics.TexGen
{
    class Metal : IProceduralTexture
    {
        static PreferredBounds pb = new PreferredBounds(0.5f, -0.5f, 1.5f, 0.5f, -0.5f, 0.5f, 0.5f, 1.5f);
        GraphicsDevice graphicsDevice;
        RenderTarget2D texture;

        int TEXDIM;

        static Metal staticInstance;

        void generate()
        {
            // Releases any previous target before a new one replaces it, as happens on
            // regeneration.
            texture?.Dispose();
            texture = new RenderTarget2D(graphicsDevice, TEXDIM, TEXDIM, true, SurfaceFormat.Color, DepthFormat.None);
            graphicsDevice.SetRenderTarget(texture);
            graphicsDevice.Clear(Color.DarkGray);

            PrimitiveLineBatch batch = new PrimitiveLineBatch(graphicsDevice);
            Random rand = new Random();
            batch.Begin();

            //Make lines.
            for (int i = 0; i < TEXDIM * 20; i++)
            {
                // Next excludes its upper bound, so lengths run from 32 to TEXDIM*4/5 - 1 and
                // grays from 180 to 254. A TEXDIM below 40 makes the length range invalid, and
                // Next throws.
                int newLength = rand.Next(32, TEXDIM * 4 / 5);
                int scalarWidth = rand.Next(180, 255);

                Vector3 pos = new Vector3(rand.Next(-TEXDIM, TEXDIM), rand.Next(TEXDIM), 0);
                Vector3 vect = new Vector3(newLength, 0, 0);
                Color newColor = new Color(scalarWidth, scalarWidth, scalarWidth);

                batch.DrawLine(pos, pos + vect, newColor);


                // A line crossing the left or right edge is drawn again shifted by TEXDIM so that
                // the texture tiles horizontally. For TEXDIM 256, a line starting at x -40 with
                // length 100 is also drawn from 216, which fills the right edge.
                if (pos.X < 0)
                {
                    pos.X += TEXDIM;
                    batch.DrawLine(pos, pos + vect, newColor);
                }
                else if (pos.X + newLength > TEXDIM)
                {
                    pos.X -= TEXDIM;
                    batch.DrawLine(pos, pos + vect, newColor);
                }
            }

            batch.End();
            // Switches drawing back to the back buffer before mipmaps are built from the finished
            // target.
            graphicsDevice.SetRenderTarget(null);

            generateMipMaps();
        }

        public override void Update()
        {
            if (texture.IsContentLost)
                generate();
        }

        public override Texture2D GetTexture()
        {
            return texture;
        }

        private Metal(GraphicsDevice g, int dim)
        {
            TEXDIM = dim;
            graphicsDevice = g;
            generate();
        }

        public override PreferredBounds GetPreferredBounds()
        {
            return pb;
        }

        public static IProceduralTexture GetInstance(GraphicsDevice g, int dim)
        {
            // A request for a different size replaces the cached instance, and the device argument
            // is ignored when the cache is reused.
            if (staticInstance == null || staticInstance.TEXDIM != dim)
                staticInstance = new Metal(g, dim);

            return staticInstance;
        }
    }
}
