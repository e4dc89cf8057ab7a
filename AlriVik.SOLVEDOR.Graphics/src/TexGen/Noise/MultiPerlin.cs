using System;

namespace AlriVik.SOLVEDOR.Graphics.TexGen.Noise
{
    /// <summary>
    /// Several octaves of smooth noise summed into one tiling grid of values in [0, 1), indexed
    /// [horizontal, vertical]. An octave of frequency f has one random lattice value every 1/f
    /// texels, read with cosine interpolation and wrapped at the edges so the result tiles.
    /// </summary>
    internal class MultiPerlin
    {
        public float[,] values;

        /// <summary>
        /// The same frequency across and down; each octave weighs half the one before it.
        /// </summary>
        public MultiPerlin(int dim, double[] freqs, int seed)
            : this(dim, freqs, freqs, HalvingAmplitudes(freqs.Length), seed)
        {
        }

        public MultiPerlin(int dim, double[] freqsH, double[] freqsV, double[] amplitudes, int seed)
        {
            this.values = new float[dim, dim];
            double total = 0;
            for (int o = 0; o < amplitudes.Length; o++)
            {
                total += amplitudes[o];
            }

            for (int o = 0; o < amplitudes.Length; o++)
            {
                int cellsH = Math.Max(1, (int)Math.Round(dim * freqsH[o]));
                int cellsV = Math.Max(1, (int)Math.Round(dim * freqsV[o]));
                float[,] lattice = new RandomValue(cellsH, cellsV, seed + o).values;
                float weight = (float)(amplitudes[o] / total);

                for (int x = 0; x < dim; x++)
                {
                    double u = (double)x * cellsH / dim;
                    int x0 = (int)u;
                    float fx = Smooth(u - x0);
                    for (int y = 0; y < dim; y++)
                    {
                        double v = (double)y * cellsV / dim;
                        int y0 = (int)v;
                        float fy = Smooth(v - y0);
                        float top = Lerp(lattice[x0, y0], lattice[(x0 + 1) % cellsH, y0], fx);
                        float bottom = Lerp(lattice[x0, (y0 + 1) % cellsV], lattice[(x0 + 1) % cellsH, (y0 + 1) % cellsV], fx);
                        this.values[x, y] += weight * Lerp(top, bottom, fy);
                    }
                }
            }
        }

        private static double[] HalvingAmplitudes(int count)
        {
            double[] amplitudes = new double[count];
            for (int o = 0; o < count; o++)
            {
                amplitudes[o] = Math.Pow(0.5, o);
            }
            return amplitudes;
        }

        private static float Smooth(double t)
        {
            return (float)((1 - Math.Cos(t * Math.PI)) / 2);
        }

        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
    }
}
