/*
 * Reports what a ray hit, where, and the surface normal there, in an untyped and a typed form.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Framework
{
    public struct RayCollisionResult
    {
        public object CollisionObject;
        public Vector3 Point;
        public Vector3 Normal;
    }

    public struct RayCollisionResult<T>
    {
        public T CollisionObject;
        public Vector3 Point;
        public Vector3 Normal;

        /// <summary>
        /// Lets typed results pass to code that takes the untyped form; a value-type hit is boxed
        /// into the object field.
        /// </summary>
        public static implicit operator RayCollisionResult(RayCollisionResult<T> result)
        {
            return new RayCollisionResult { CollisionObject = result.CollisionObject, Point = result.Point, Normal = result.Normal };
        }
    }
}
