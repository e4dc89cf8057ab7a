/*
 * Supplies a single 1x1 pink texture shared by all callers, with all-zero preferred bounds. It is
 * built on the first GetInstance call, and later GraphicsDevice arguments are ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace AlriVik.SOLVEDOR.Graphics.TexGen
{
    class Rubber : IProceduralTexture
    {
        readonly GraphicsDevice graphicsDevice;
        readonly Texture2D texture;

        private Rubber(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            texture = new Texture2D(graphicsDevice,1,1);
            texture.SetData(new Color[]{Color.Pink});
        }

        public override Texture2D GetTexture()
        {
            return texture;
        }

        public override PreferredBounds GetPreferredBounds()
        {
            return new PreferredBounds(0,0,0,0,0,0,0,0);
        }

        private static Rubber staticInstance = null;
        public static IProceduralTexture GetInstance(GraphicsDevice g)
        {
            if (staticInstance == null) staticInstance = new Rubber(g);
            return staticInstance;
        }
    }
}
