/*
 * Event data carrying one bullet of any type, set at construction and read-only afterwards.
 */
namespace AlriVik.SOLVEDOR.GameCore
{
	using System;

	public class BulletEventArgs<TBullet> : EventArgs
	{
		private readonly TBullet bullet;

		public BulletEventArgs(TBullet bullet)
		{
			this.bullet = bullet;
		}

		public TBullet Bullet
		{
			get { return this.bullet; }
		}
	}
}
