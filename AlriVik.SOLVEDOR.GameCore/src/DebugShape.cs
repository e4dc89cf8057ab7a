namespace AlriVik.SOLVEDOR.GameCore
{
	using Microsoft.Xna.Framework;

	// This needs to be an abstract class for implicit comparisons in the aienigine
	public abstract class DebugShape
	{
		private readonly Color color;

		/// <summary>
		/// Shapes built without a color default to white.
		/// </summary>
		public DebugShape()
			: this(Color.White)
		{
		}

		public DebugShape(Color color)
		{
			this.color = color;
		}

		public Color Color
		{
			get { return this.color; }
		}
	}
}
