/*
 * Immutable debug sphere given by a center and a radius, with an optional color.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
	using Microsoft.Xna.Framework;

	public sealed class DebugSphere : DebugShape
	{
		private readonly Vector3 center;
		private readonly float radius;

		/// <summary>
		/// Chains to the parameterless DebugShape constructor, so a sphere built this way is white.
		/// </summary>
		public DebugSphere(Vector3 center, float radius)
		{
			this.center = center;
			this.radius = radius;
		}

		public DebugSphere(Color color, Vector3 center, float radius)
			: base(color)
		{
			this.center = center;
			this.radius = radius;
		}

		public Vector3 Center
		{
			get { return this.center; }
		}

		public float Radius
		{
			get { return this.radius; }
		}
	}
}
