/*
 * Bundles a bullet, a triangle and a contact point into one read-only object. It derives from
 * EventArgs, so it can be passed through standard .NET event handlers. Its public constructor sets
 * all three values once.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Physics
{
    public class BulletTriangleCollisionArgs : EventArgs
    {
        private readonly IPhysicsBullet bullet;
        private readonly IPhysicsTriangle triangle;
        private readonly Vector3 contactPoint;

        public IPhysicsBullet Bullet
        {
            get { return bullet; }
        }

        public IPhysicsTriangle Triangle
        {
            get { return triangle; }
        }

        public Vector3 ContactPoint
        {
            get { return contactPoint; }
        }

        public BulletTriangleCollisionArgs(IPhysicsBullet bullet, IPhysicsTriangle triangle, Vector3 contactPoint)
        {
            // Arguments are stored exactly as passed, with no checks, so a null bullet or triangle
            // comes back unchanged from its getter.
            this.bullet = bullet;
            this.triangle = triangle;
            this.contactPoint = contactPoint;
        }
    }
}
