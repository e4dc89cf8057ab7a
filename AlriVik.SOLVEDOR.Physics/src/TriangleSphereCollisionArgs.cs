/*
 * Bundles a triangle, a sphere, a contact point on the triangle and an impact velocity into one
 * read-only object. All four values are fixed at construction and exposed only through getters.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Physics
{
    public class TriangleSphereCollisionArgs
    {
        private readonly IPhysicsTriangle triangle;
        private readonly IPhysicsSphere sphere;
        private readonly Vector3 triangleContactPoint;
        /// <summary>
        /// Kept as a full Vector3, so it holds direction as well as magnitude. This class never
        /// computes or normalizes it.
        /// </summary>
        private readonly Vector3 impactVelocity;

        public IPhysicsTriangle Triangle
        {
            get { return triangle; }
        }

        public IPhysicsSphere Sphere
        {
            get { return sphere; }
        }

        public Vector3 TriangleContactPoint
        {
            get { return triangleContactPoint; }
        }

        public Vector3 ImpactVelocity
        {
            get { return impactVelocity; }
        }

        /// <summary>
        /// Internal, so outside code can read these arguments but cannot build them. Because
        /// Vector3 is a struct, both vectors are copied in and cannot change later.
        /// </summary>
        internal TriangleSphereCollisionArgs(
            IPhysicsTriangle triangle,
            IPhysicsSphere sphere,
            Vector3 triangleContactPoint,
            Vector3 impactVelocity
            )
        {
            this.triangle = triangle;
            this.sphere = sphere;
            this.triangleContactPoint = triangleContactPoint;
            this.impactVelocity = impactVelocity;
        }
    }
}
