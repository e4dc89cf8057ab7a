using Microsoft.Xna.Framework;


namespace AlriVik.SOLVEDOR.GameCore
{
	/// <summary>
	/// 3-dimensional line
	/// </summary>
	public sealed class DebugLine : DebugShape
	{
		#region Private Fields
		/// <summary>
		/// The points are readonly, so a line is fixed after construction; draw a new line to move
		/// it.
		/// </summary>
		private readonly Vector3 p1;
		private readonly Vector3 p2;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the first point of the line.
		/// </summary>
		public Vector3 P1
		{
			get { return p1; }
		}

		/// <summary>
		/// Gets the second point of the line.
		/// </summary>
		public Vector3 P2
		{
			get { return p2; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the DebugLine class.
		/// </summary>
		/// <param name="p1">The first point of the line.</param>
		/// <param name="p2">The second point of the line.</param>
		public DebugLine(Vector3 p1, Vector3 p2)
		{
			this.p1 = p1;
			this.p2 = p2;
		}

		/// <summary>
		/// Initializes a new instance of the DebugLine class.
		/// </summary>
		/// <param name="color">The color of the line.</param>
		/// <param name="p1">The first point of the line.</param>
		/// <param name="p2">The second point of the line.</param>
		public DebugLine(Color color, Vector3 p1, Vector3 p2)
			: base(color)
		{
			this.p1 = p1;
			this.p2 = p2;
		}
		#endregion
	}
}
