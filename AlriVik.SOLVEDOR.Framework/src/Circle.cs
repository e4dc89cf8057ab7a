using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Framework
{
    /// <summary>
    /// A flat disc facing along Normal.
    /// </summary>
    public struct Circle
    {
        public Vector3 Center;
        public Vector3 Normal;
        public float Radius;

        /// <summary>
        /// The distance along the ray to where it crosses the disc, or null when it misses.
        /// </summary>
        public float? Intersects(Ray ray)
        {
            float? distance = ray.Intersects(new Plane(Normal, -Vector3.Dot(Normal, Center)));
            if (distance == null)
                return null;
            Vector3 point = ray.Position + ray.Direction * distance.Value;
            return Vector3.DistanceSquared(point, Center) <= Radius * Radius ? distance : null;
        }
    }
}
