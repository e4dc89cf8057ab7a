/*
 * Builds a grayscale noise texture and keeps it in a mipmapped render target. generate fills a CPU
 * pixel array from MultiPerlin values, uploads it to a plain texture, then draws that texture
 * through a SpriteBatch into the render target. Update rebuilds everything when the render
 * target's content is lost, and GetInstance hands out one cached instance per dimension.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.Graphics.TexGen.Noise;

namespace AlriVik.SOLVEDOR.Graphics.TexGen
{
    class Concrete : IProceduralTexture
    {
        GraphicsDevice graphicsDevice;
        RenderTarget2D texture;
        Texture2D concreteNoise;
        int TEXDIM;

        private Concrete(GraphicsDevice g, int d)
        {
            graphicsDevice = g;
            TEXDIM = d;
            generate();
        }

        void generate()
        {
            // Releases the previous GPU resources, so a rebuild after content loss does not keep
            // the old ones alive.
            texture?.Dispose();
            concreteNoise?.Dispose();
            texture = new RenderTarget2D(graphicsDevice, TEXDIM, TEXDIM, true, SurfaceFormat.Color, DepthFormat.None);
            concreteNoise = new Texture2D(graphicsDevice, TEXDIM, TEXDIM, false, SurfaceFormat.Color);

            int k = 0;
            MultiPerlin mp = new MultiPerlin(TEXDIM, new double[6] { 1.0 / 128, 1.0 / 64, 1.0 / 32, 1.0 / 64, 1.0/2, 1}, new double[6] { 1.0 / 128, 1.0 / 128,1.0 / 32, 1.0 / 64, 1.0 / 32, 1}, new double[]{0.5, 0.375, 0.125, 0.0675, 0.125, 0.0675}, 2);
            Color[] pixels = new Color[TEXDIM*TEXDIM];
            int l;
            for (int j = 0; j < TEXDIM; j++)
            {
                for (int i = 0; i < TEXDIM; i++)
                {
                    // Each noise value is mapped around a mid gray: 0.5 gives 120 + 24 = 144, 1
                    // gives 168 and -1 gives 72.
                    l = (int)(120 + 48 * mp.values[j, i]);
                    pixels[k++] = new Color(l, l, l, 255);
                }
            }
            concreteNoise.SetData(pixels);

            // The pixels reach the mipmapped render target only through this SpriteBatch pass;
            // setting the target back to null returns drawing to the back buffer.
            graphicsDevice.SetRenderTarget(texture);
            SpriteBatch sb = new SpriteBatch(graphicsDevice);
            sb.Begin();
            sb.Draw(concreteNoise, new Rectangle(0, 0, TEXDIM, TEXDIM), Color.White);
            sb.End();
            sb.Dispose();
            graphicsDevice.SetRenderTarget(null);
        }

        public override void Update()
        {
            if (texture.IsContentLost) generate();
        }

        private static PreferredBounds pb = new PreferredBounds(0, 0, 0, 1, 1, 0, 1, 1);
        public override PreferredBounds GetPreferredBounds()
        {
            return pb;
        }

        public override Texture2D GetTexture()
        {
            return texture;
        }

        static Concrete staticInstance = null;
        public static IProceduralTexture GetInstance(GraphicsDevice g, int dim)
        {
            // The cached instance is replaced only when the dimension changes; otherwise the
            // GraphicsDevice argument is ignored.
            if (staticInstance == null || staticInstance.TEXDIM != dim) staticInstance = new Concrete(g, dim);
            return staticInstance;
        }
    }
}
