/*
 * Bundles the bullet, the sphere it hit and the contact point as an event payload. The constructor
 * sets each value once, and read-only properties expose them.
 */
using System;
using Microsoft.Xna.Framework;



namespace AlriVik.SOLVEDOR.Physics
{
    public class BulletSphereCollisionArgs : EventArgs
    {
        private readonly IPhysicsBullet bullet;
        private readonly IPhysicsSphere sphere;
        private readonly Vector3 contactPoint;


        #region Properties

        public IPhysicsBullet Bullet => bullet;

        public IPhysicsSphere Sphere => sphere;

        public Vector3 ContactPoint => contactPoint;

        #endregion Properties


        #region Constructors

        /// <summary>
        /// Arguments are stored exactly as given, with no null or range checks.
        /// </summary>
        public BulletSphereCollisionArgs(IPhysicsBullet bullet, IPhysicsSphere sphere, Vector3 contactPoint)
        {
            this.bullet = bullet;
            this.sphere = sphere;
            this.contactPoint = contactPoint;
        }

        #endregion Constructors
    }
}
