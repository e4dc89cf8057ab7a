/*
 * Pairs a physics bullet with a fixed color; position and direction are read from the physics
 * bullet on each access, so they follow its motion.
 */
namespace AlriVik.SOLVEDOR.GameCore.Internal
{
	using AlriVik.SOLVEDOR.Physics;
	using Microsoft.Xna.Framework;

	public class LaserBullet : ILaserBullet
	{
		private readonly IPhysicsBullet bullet;
		private readonly Color color;

		public LaserBullet(IPhysicsBullet bullet, Color color)
		{
			this.bullet = bullet;
			this.color = color;

		}

		public Color Color
		{
			get { return this.color; }
		}

		public Vector3 Position
		{
			get { return this.bullet.Position; }
		}

		public Vector3 Direction
		{
			get { return this.bullet.Direction; }
		}
	}
}
