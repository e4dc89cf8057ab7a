/*
 * Serves as the base type for textures built at runtime. Subclasses supply the texture and its
 * preferred corner coordinates, and may refresh it in Update. generateMipMaps rebuilds the mip
 * chain on the CPU. It reads the top level back, then repeatedly averages 2×2 blocks into a
 * half-size image and writes each result to the next mip level.
 */
using Microsoft.Xna.Framework.Graphics;

namespace AlriVik.SOLVEDOR.Graphics.TexGen
{
    abstract class IProceduralTexture
    {
        public abstract Texture2D GetTexture();
        public abstract PreferredBounds GetPreferredBounds();

        public virtual void Update() { }

        /// <summary>
        /// Holds the texture coordinates meant for the four corners of a surface, named by corner.
        /// </summary>
        public class PreferredBounds{
            public PreferredBounds(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4){
                tex00 = new Microsoft.Xna.Framework.Vector2(x1, y1);
                tex01 = new Microsoft.Xna.Framework.Vector2(x2, y2);
                tex10 = new Microsoft.Xna.Framework.Vector2(x3, y3);
                tex11 = new Microsoft.Xna.Framework.Vector2(x4, y4);
            }
            public Microsoft.Xna.Framework.Vector2 tex00;
            public Microsoft.Xna.Framework.Vector2 tex01;
            public Microsoft.Xna.Framework.Vector2 tex10;
            public Microsoft.Xna.Framework.Vector2 tex11;
        }

        /// <summary>
        /// Each pass halves width and height and reads the previous level using its width as the
        /// row stride, so the halving lines up only for power-of-two sizes.
        /// </summary>
        public void generateMipMaps()
        {
            Texture2D texture = GetTexture();

            // Recalculate mipmaps, 
            int w = texture.Width; int h = texture.Height;
            int Pixels = texture.Width * texture.Height;
            Microsoft.Xna.Framework.Color[] color = new Microsoft.Xna.Framework.Color[Pixels];
            texture.GetData<Microsoft.Xna.Framework.Color>(color, 0, Pixels);
            int mipmaplevel = 0;

            //smooth and resize - it can't be easier than this
            while (Pixels > 8)
            {
                mipmaplevel++;
                // level holds the width before halving and serves as the row stride into color2.
                int level = w;
                w >>= 1;
                h >>= 1;
                Pixels >>= 2;
                Microsoft.Xna.Framework.Color[] color2 = color;
                color = new Microsoft.Xna.Framework.Color[Pixels];

                for (int x = 0; x < w; x++)
                    for (int y = 0; y < h; y++)
                    {//b = (a1 + a2 + a3 + a4) / 4
                        // Each channel is the truncated mean of four bytes, at most 1020 / 4 =
                        // 255, so it stays in byte range; for example, reds 10, 11, 12 and 13 give
                        // 46 / 4 = 11.
                        color[x + w * y] = new Microsoft.Xna.Framework.Color(
                           (color2[(x << 1) + level * (y << 1)].R +
                             color2[(x << 1) + 1 + level * (y << 1)].R +
                            color2[(x << 1) + level * ((y << 1) + 1)].R +
                             color2[(x << 1) + 1 + level * ((y << 1) + 1)].R) / 4,
                             (color2[(x << 1) + level * (y << 1)].G +
                             color2[(x << 1) + 1 + level * (y << 1)].G +
                            color2[(x << 1) + level * ((y << 1) + 1)].G +
                             color2[(x << 1) + 1 + level * ((y << 1) + 1)].G) / 4,
                             (color2[(x << 1) + level * (y << 1)].B +
                             color2[(x << 1) + 1 + level * (y << 1)].B +
                          color2[(x << 1) + level * ((y << 1) + 1)].B +
                             color2[(x << 1) + 1 + level * ((y << 1) + 1)].B) / 4,
                          (color2[(x << 1) + level * (y << 1)].A +
                            color2[(x << 1) + 1 + level * (y << 1)].A +
                            color2[(x << 1) + level * ((y << 1) + 1)].A +
                            color2[(x << 1) + 1 + level * ((y << 1) + 1)].A) / 4);

                    }
                // A null rectangle writes the whole mip level.
                texture.SetData<Microsoft.Xna.Framework.Color>(mipmaplevel, null, color, 0, Pixels);
            }
        }
    }
}
