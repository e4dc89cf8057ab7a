/*
 * Supplies a one-pixel black texture as a lazily created single instance, so every texture
 * coordinate samples the same solid black.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.Graphics.TexGen
{
    class SixSidedTurret : IProceduralTexture
    {
        readonly GraphicsDevice graphicsDevice;
        readonly Texture2D texture;
        static SixSidedTurret staticInstance;

    	private SixSidedTurret(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            this.texture = new Texture2D(graphicsDevice, 1, 1);
            texture.SetData(new Color[] { Color.Black });
    	}

        public override Texture2D GetTexture()
        {
            return texture;
        }

        public override PreferredBounds GetPreferredBounds()
        {
            // Returns all-zero bounds as a fresh object on each call.
            return new PreferredBounds(0, 0, 0, 0, 0, 0, 0, 0);
        }

        
        public static IProceduralTexture GetInstance(GraphicsDevice g)
        {
            // The texture is created on the first call only; later calls ignore their device
            // argument.
            if (staticInstance == null)
                staticInstance = new SixSidedTurret(g);

            return staticInstance;
        }
	}
}
