/*
 * A turret that counts down game time and, once the countdown drops below zero, fires six laser
 * bullets from its center, one along each axis direction, then restarts the countdown and raises
 * Fired. It fires only from Update, which must run each frame; the countdown starts at zero, so
 * the first Update with any elapsed time fires at once.
 */
namespace AlriVik.SOLVEDOR.GameCore.Internal
{
	using System;
	using Microsoft.Xna.Framework;

	internal class SixSidedTurret : ISixSidedTurret
	{
		private readonly Random r = new Random();
		private readonly GameEngine engine;
		private readonly Vector3 center;
		private TimeSpan time;
		private TimeSpan baseTime;
		private readonly Color color;

		public event Action Fired;

		public SixSidedTurret(GameEngine engine, Vector3 center, Color color)
		{
			this.engine = engine;
			this.center = center;
			this.color = color;
		}

		public void Update(GameTime gameTime)
		{
			this.time -= gameTime.ElapsedGameTime;

			if (this.time < TimeSpan.FromSeconds(0))
			{
				this.engine.ShootLaserBullet(this.center, Vector3.Up, this.color);
				this.engine.ShootLaserBullet(this.center, Vector3.Down, this.color);
				this.engine.ShootLaserBullet(this.center, Vector3.Right, this.color);
				this.engine.ShootLaserBullet(this.center, Vector3.Left, this.color);
				this.engine.ShootLaserBullet(this.center, Vector3.Forward, this.color);
				this.engine.ShootLaserBullet(this.center, Vector3.Backward, this.color);

				// One second plus up to 0.01 s of random spread, e.g. a draw of 0.5 gives 1.005 s;
				// baseTime keeps this length for Percent.
				this.time = TimeSpan.FromSeconds(1 + (r.NextDouble() * 0.01f));
				this.baseTime = this.time;
				this.RaiseFired();
			}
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

		public TimeSpan TimeUntilTheNextShotWillBeFired
		{
			get { return this.time; }
		}

		public TimeSpan BaseTime
		{
			get { return this.baseTime; }
		}

		public float Percent
		{
			// Share of the countdown left: 1 just after firing, falling toward 0 before the next
			// shot.
			get { return (float)(this.time.TotalMilliseconds / this.baseTime.TotalMilliseconds); }
		}
	}
}
