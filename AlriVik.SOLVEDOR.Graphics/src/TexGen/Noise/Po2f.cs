using System;

namespace AlriVik.SOLVEDOR.Graphics.TexGen.Noise
{
	/// <summary>
	/// A collection of functions to process the frequency input for the Perlin noise functions.
	/// 
	/// The input 'f' to the Perlin noise functions should be a power of two, or repetitive
	/// artifacts will appear in the output texture (corresponding to input texture repetion).
	/// If this is inconvenient, you can pick the nearest lower power of two, or simply use
	/// a linear ratio to cast your input ranges to these discrete values.
	/// </summary>
	class Po2f
	{
		public const double f1 = 1.0;
		public const double f1_2 = f1/2.0;
		public const double f1_4 = f1_2/2.0;
		public const double f1_8 = f1_4/2.0;
		public const double f1_16 = f1_8/2.0;
		public const double f1_32 = f1_16/2.0;
		public const double f1_64 = f1_32/2.0;
		public const double f1_128 = f1_64/2.0;

		/// <summary>
		/// Return the nearest power of two (or the value itself) to the frequency.
		/// </summary>
		/// <param name="x">Input frequency</param>
		/// <returns>Nearest power of two frequency</returns>
		public static double Nearest(double x)
		{
			// Rounds the base-2 exponent of 1/x to the nearest integer and takes its reciprocal
			// power of two, e.g. x = 0.3 gives log2(3.33) ≈ 1.74, rounded 2, result 1/4. Inputs
			// above 1 give a negative exponent, and the shift does not yield a power of two for
			// it.
			return f1 / (1 << (int)Math.Round(Math.Log(f1 / x, 2.0)));
		}

		/// <summary>
		/// Return the nearest power of two (or the value itself) to each frequency.
		/// </summary>
		/// <param name="x">Array of input frequencies</param>
		/// <returns>
		/// Array of input frequencies cast to the nearest power of two (each element).
		/// </returns>
		public static double[] Nearest(double[] x)
		{
			// Element-wise version; an empty input returns an empty array.
			double[] nearest = new double[x.Length];
			for (int i = 0; i < x.Length; ++i)
			{
				nearest[i] = Po2f.Nearest(x[i]);
			}
			return nearest;
		}
	}
}
