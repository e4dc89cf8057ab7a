/*
 * Records two spheres and one contact point in readonly fields, which are read back through
 * getters. Unlike the bullet arguments, this class does not derive from EventArgs.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Physics
{
    public class SphereSphereCollisionArgs
    {
        private readonly IPhysicsSphere sphere1;
        private readonly IPhysicsSphere sphere2;
        private readonly Vector3 contactPoint;

        public IPhysicsSphere Sphere1
        {
            get { return sphere1; }
        }

        public IPhysicsSphere Sphere2
        {
            get { return sphere2; }
        }

        public Vector3 ContactPoint
        {
            get { return contactPoint; }
        }

        /// <summary>
        /// Internal, so only this assembly can create these. Sphere1 and Sphere2 keep the order
        /// given here; nothing swaps them.
        /// </summary>
        internal SphereSphereCollisionArgs(IPhysicsSphere sphere1,IPhysicsSphere sphere2, Vector3 contactPoint)
        {
            this.sphere1 = sphere1;
            this.sphere2 = sphere2;
            this.contactPoint = contactPoint;
        }
    }
}
