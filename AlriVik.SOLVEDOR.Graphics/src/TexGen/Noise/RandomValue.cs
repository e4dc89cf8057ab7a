/*
 * Holds a dimh by dimv grid of random floats in [0, 1), indexed [x, y]. The seeded constructors
 * give the same grid for the same seed and size.
 */
using System;

namespace AlriVik.SOLVEDOR.Graphics.TexGen.Noise
{
    internal class RandomValue
    {
        public float[,] values;
        Random rand;

        public RandomValue(int dim)
        {
            this.rand = new Random();
            this.Generate(dim, dim);
        }

        public RandomValue(int dim, int seed)
        {
            this.rand = new Random(seed);
            this.Generate(dim, dim);
        }

        public RandomValue(int dimh, int dimv, int seed)
        {
            this.rand = new Random(seed);
            this.Generate(dimh, dimv);
        }
        
        /// <summary>
        /// Only swaps the generator; values stays unchanged until Generate is called again.
        /// </summary>
        public void Reseed(int seed)
        {
            this.rand = new Random(seed);
        }

        public void Generate(int dimh, int dimv)
        {
            this.values = new float[dimh, dimv];
            for (int x = 0; x < dimh; x++)
            {
                for (int y = 0; y < dimv; y++)
                {
                    this.values[x, y] = (float)rand.NextDouble();
                }
            }
        }
        
    }
}
