/*
 * Builds MultiPerlin noise whose frequencies double from freq for as long as they stay at or below
 * 1, so freq 0.125 gives 0.125, 0.25, 0.5 and 1. The first frequency is kept even when it is above
 * 1.
 */
using System.Collections.Generic;

namespace AlriVik.SOLVEDOR.Graphics.TexGen.Noise
{
    internal class Fractal : MultiPerlin
    {
        public Fractal(int dim, double freq, int seed)
            : base(dim, GenFreqs(freq), seed)
        {

        }

        static double[] GenFreqs(double freq)
        {
            List<double> freqs = new List<double>();

            double i = freq;

            do
            {
                freqs.Add(i);
                i *= 2.0;
            } while (i <= 1.0f);

            return freqs.ToArray();
        }
    }
}
