/*
 * Generates a red speckled texture by drawing 2000 small red crosses at random pixels into a
 * render target, then serves it as a shared procedural texture. GetInstance keeps a single
 * instance and rebuilds it when a different size is requested. Update regenerates the texture
 * whenever the device reports that its contents were lost. After generating, the device is set
 * back to rendering to the back buffer.
 */
using System;
using AlriVik.SOLVEDOR.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Graphics.TexGen
{
    class Brick : IProceduralTexture
    {
        GraphicsDevice graphicsDevice;
        RenderTarget2D texture;
        int TEXDIM;

        const int specsPerFrame = 2000;
        int specksToRender;
        PrimitiveLineBatch plb;
        System.Random rand;

        /// <summary>
        /// Private, so instances come only through GetInstance.
        /// </summary>
        Brick(GraphicsDevice g, int d)
        {
            graphicsDevice = g;
            TEXDIM = d;
            generate();
        }

        void generate()
        {
            // With the mipmap flag set, generateMipMaps can write levels below 0. A regeneration
            // releases the target it replaces.
            texture?.Dispose();
            texture = new RenderTarget2D(graphicsDevice,
                TEXDIM, TEXDIM, true,
                SurfaceFormat.Color,
                DepthFormat.None);

            specksToRender = TEXDIM * TEXDIM;
            graphicsDevice.SetRenderTarget(texture);
            plb = new PrimitiveLineBatch(graphicsDevice);

            rand = new Random();
            // The background red is 180, the same as the lowest speck brightness, so specks range
            // from matching the base up to 254.
            graphicsDevice.Clear(new Color(180, 0, 0));
            plb.Begin();
            for (int i = 0; i < specsPerFrame; i++)
            {
                // Below a TEXDIM of 40 the range is empty and the scale is 32.
                int scale = rand.Next(32, Math.Max(32, TEXDIM * 4 / 5));
                int brightness = rand.Next(180, 255);
                Vector3 v = new Vector3(rand.Next(TEXDIM), rand.Next(TEXDIM), 0);
                Color c = new Color(brightness, 0, 0);
                // Each speck is a 3-pixel horizontal line crossed by a vertical line through its
                // middle, forming a small plus.
                plb.DrawLine(v, v + new Vector3(2, 0, 0), c);
                plb.DrawLine(v + new Vector3(1, 1, 0), v + new Vector3(1, -1, 0), c);
            }
            plb.End();
            specksToRender = Math.Max(0, specksToRender - specsPerFrame);
            graphicsDevice.SetRenderTarget(null);
        }

        public override void Update()
        {
            // A lost render target is redrawn with new random specks, so the pattern changes after
            // a device loss.
            if (texture.IsContentLost) generate();
        }

        /// <summary>
        /// The corners cover the full 0 to 1 range: tex00 (0,0), tex01 (0,1), tex10 (1,0), tex11
        /// (1,1).
        /// </summary>
        static PreferredBounds pb = new PreferredBounds(0, 0, 0, 1, 1, 0, 1, 1);

        public override PreferredBounds GetPreferredBounds()
        {
            return pb;
        }
        public override Texture2D GetTexture() { return texture; }
        static Brick staticInstance;

        public static IProceduralTexture GetInstance(GraphicsDevice g, int dim)
        {
            // A size change replaces the instance, so only one brick texture is kept, at the last
            // requested size.
            if (staticInstance == null || staticInstance.TEXDIM != dim)
                staticInstance = new Brick(g, dim);

            return staticInstance;
        }
    }
}
