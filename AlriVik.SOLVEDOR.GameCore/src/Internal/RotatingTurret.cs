/*
 * A turret fixed at one center point: each Shoot call has the engine fire a laser bullet along the
 * current direction in the turret's color, then raises Fired.
 */
namespace AlriVik.SOLVEDOR.GameCore.Internal
{
	using System;
	using Microsoft.Xna.Framework;

	internal class RotatingTurret : IRotatingTurret
	{
		private readonly Random r = new Random();
		private readonly GameEngine engine;
		private readonly Vector3 center;
		private Vector3 direction = Vector3.Forward;
		private readonly Color color;

		public event Action Fired;

		public RotatingTurret(GameEngine engine, Vector3 center, Color color)
		{
			this.engine = engine;
			this.center = center;
			this.color = color;
		}

		private void RaiseFired()
		{
			var handler = this.Fired;
			if (handler != null)
				handler();
		}

		public Vector3 Center
		{
			get { return this.center; }
		}

		public Vector3 Direction
		{
			get { return this.direction; }
			// Stores the value as a unit vector; a zero vector is kept as zero, since it has no
			// direction to normalize.
			set
			{
				this.direction = value;
				if (this.direction != Vector3.Zero)
					this.direction.Normalize();
			}
		}

		public void Shoot()
		{
			engine.ShootLaserBullet(this.center, this.direction, this.color);
			this.RaiseFired();
		}
	}
}
