using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.Physics;

namespace AlriVik.SOLVEDOR.GameCore.Internal
{
	#region CollisionTriangle
	/// <summary>
	/// Represents a triangle with collision handling.
	/// </summary>
	internal sealed class CollisionTriangle : ICollisionTriangle
	{
		#region Fields
		private readonly IPhysicsTriangle triangle;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the position of the first vertex.
		/// </summary>
		public Vector3 P1
		{
			// Vertices are read through on each access, so they follow any change to the
			// underlying triangle.
			get { return triangle.P1; }
		}

		/// <summary>
		/// Gets the position of the second vertex.
		/// </summary>
		public Vector3 P2
		{
			get { return triangle.P2; }
		}

		/// <summary>
		/// Gets the position of the third vertex.
		/// </summary>
		public Vector3 P3
		{
			get { return triangle.P3; }
		}

		/// <summary>
		/// Gets the position of each vertex.
		/// </summary>
		public Triangle Points
		{
			get { return triangle.Points; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the CollisionTriangle class.
		/// </summary>
		/// <param name="triangle">The underlying PhysicTriangle.</param>
		public CollisionTriangle(IPhysicsTriangle triangle)
		{
			this.triangle = triangle;
		}
		#endregion
	}
	#endregion
}
