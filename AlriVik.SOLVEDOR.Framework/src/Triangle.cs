/*
 * Holds three corner points as a mutable value and answers geometric queries on them: normals, the
 * centroid, ray hits and transforms. Both Intersects overloads find where a ray meets the
 * triangle's plane and then test that point. One uses the exact inside test of
 * PointInsideTriangle, and the other compares the point's distance to ClosestPoint against a
 * margin. Equality compares the corners in order, and the static Transform methods build a new
 * triangle, leaving the input unchanged.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Framework
{
    public struct Triangle : IEquatable<Triangle>
    {
        public Vector3 P1;
        public Vector3 P2;
        public Vector3 P3;

        public Triangle(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            P1 = p1;
            P2 = p2;
            P3 = p3;
        }

        public bool Equals(Triangle other)
        {
            // Exact componentwise comparison in order, so the same corners given in rotated order,
            // such as P2, P3, P1, are not equal.
            return P1 == other.P1 && P2 == other.P2 && P3 == other.P3;
        }

        public override bool Equals(Object obj)
        {
            return obj is Triangle && Equals((Triangle)obj);
        }

        public Vector3 NormalizedNormal()
        {
            // A degenerate triangle with collinear corners gives a zero cross product, which is
            // returned as is rather than normalized.
            var normal = Vector3.Cross(P3 - P1, P2 - P1);
            if (normal != Vector3.Zero)
                normal.Normalize();

            return normal;
        }

        public Vector3 Normal()
        {
            // The length equals twice the triangle's area. This operand order points opposite to
            // the normal that both Intersects overloads build from P2 - P1 and P3 - P1.
            return Vector3.Cross(P3 - P1, P2 - P1);
        }

        public Vector3 Center()
        {
            // Centroid: for corners (0,0,0), (3,0,0) and (0,3,0) the result is (1,1,0).
            return (P1 + P2 + P3) / 3;
        }

        /// <summary>
        /// Returns the closest point on the triangle.
        /// </summary>
        /// <remarks>
        /// Real time collision detection
        /// Page 136
        /// </remarks>
        Vector3 ClosestPoint(Vector3 point)
        {
            var edge1 = P2 - P1;
            var toCorner1 = P3 - P1;

            // Check if P is in vertex region outside A
            var fromP1 = point - P1;
            // alongEdge1 is the part of toCorner1 parallel to edge1, so inward1 is perpendicular
            // to that edge and points toward P3. depth1 is negative when the point lies on the far
            // side of the P1-P2 edge. Example: for P1 (0,0,0), P2 (2,0,0), P3 (0,2,0) and point
            // (1,-1,0), inward1 is (0,2,0) and depth1 is -2.
            var alongEdge1 = Vector3.Dot(toCorner1, edge1) / edge1.LengthSquared() * edge1;
            var inward1 = toCorner1 - alongEdge1;
            var depth1 = Vector3.Dot(fromP1, inward1);
            if (depth1 < 0)
            {
                // t1 is the point's position along the edge as a fraction of its length, and
                // values outside 0 to 1 clamp to a corner. In the example t1 is 0.5.
                var t1 = Vector3.Dot(fromP1, edge1) / edge1.LengthSquared();
                if (t1 <= 0) return P1;
                else if (t1 >= 1) return P2;
                // Removes the inward component to land on the edge line. In the example, (1,-1,0)
                // minus -2 * (0,2,0) / 4 gives (1,0,0).
                return point - depth1 * inward1 / inward1.LengthSquared();
            }

            // Check if P in vertex region outside B
            var edge2 = P3 - P2;
            var toCorner2 = P1 - P2;
            var fromP2 = point - P2;
            // Same test for the P2-P3 edge. It is reached only when the point was not outside the
            // P1-P2 edge.
            var alongEdge2 = Vector3.Dot(toCorner2, edge2) / edge2.LengthSquared() * edge2;
            var inward2 = toCorner2 - alongEdge2;
            var depth2 = Vector3.Dot(fromP2, inward2);
            if (depth2 < 0)
            {
                var t2 = Vector3.Dot(fromP2, edge2) / edge2.LengthSquared();
                if (t2 <= 0)
                    return P2;
                else if (t2 >= 1)
                    return P3;
                return point - depth2 * inward2 / inward2.LengthSquared();
            }

            // Check if P in vertex region outside C
            var edge3 = P1 - P3;
            var toCorner3 = P2 - P3;
            var fromP3 = point - P3;
            // Same test for the P3-P1 edge. If the point is outside none of the three edges, it is
            // returned unchanged.
            var alongEdge3 = Vector3.Dot(toCorner3, edge3) / edge3.LengthSquared() * edge3;
            var inward3 = toCorner3 - alongEdge3;
            var depth3 = Vector3.Dot(fromP3, inward3);
            if (depth3 < 0)
            {
                var t3 = Vector3.Dot(fromP3, edge3) / edge3.LengthSquared();

                if (t3 <= 0)
                    return P3;
                else if (t3 >= 1)
                    return P1;
                return point - depth3 * inward3 / inward3.LengthSquared();
            }

            // In face region
            return point;
        }

        /// <summary>
        /// Check if point is inside triangle
        /// </summary>
        /// <remarks>
        /// Real time collision detection
        /// Page 206
        /// </remarks>
        private bool PointInsideTriangle(Vector3 point)
        {
            // Each cross product points to one side of the plane depending on which side of its
            // edge the point lies. When all three agree, both dot products are non-negative. A
            // point on an edge gives a zero cross product and passes.
            var pointVertex1 = point - P1;
            var edge1 = P2 - P1;
            var cross1 = Vector3.Cross(pointVertex1, edge1);

            var pointVertex2 = point - P2;
            var edge2 = P3 - P2;
            var cross2 = Vector3.Cross(pointVertex2, edge2);

            var pointVertex3 = point - P3;
            var edge3 = P1 - P3;
            var cross3 = Vector3.Cross(pointVertex3, edge3);

            return Vector3.Dot(cross1, cross2) >= 0
                && Vector3.Dot(cross1, cross3) >= 0;
        }

        /// <summary>
        /// Checks the intersection of a triangle with an outline.
        /// </summary>
        /// <param name="ray">Normalized ray.</param>
        /// <param name="cornerRadius">Radius of the triangle corner.</param>
        public float? Intersects(Ray ray, float cornerRadius)
        {
            // Only a squared length more than 0.01 above 1 is rejected, so a shorter direction
            // passes this check.
            if (ray.Direction.LengthSquared() - 1.0f > 1e-2f)
                throw new ArgumentException("The direction of the ray must be normalized.", "ray");

            var normal = Vector3.Cross(P2 - P1, P3 - P1);
            normal.Normalize();

            var dot = Vector3.Dot(ray.Direction, normal);

            // Only rays whose direction has a positive component along this normal are tested, so
            // rays coming from the other side return null.
            if (dot <= 0)
                return null;

            // Signed distance from the ray origin to the plane along the normal. A negative value
            // means the plane lies behind the origin for an accepted direction.
            var distanceToPlane = Vector3.Dot(P1 - ray.Position, normal);

            if (distanceToPlane < 0f)
                return null;

            // Ray parameter of the plane hit, which is the distance along the ray when the
            // direction has unit length. Example: normal (0,0,1), origin (0,0,-5) and direction
            // (0,0,1) give distance 5, dot 1 and t = 5.
            var t = distanceToPlane / dot;

            var intersectionPoint = ray.Position + ray.Direction * t;

            var closestPoint = ClosestPoint(intersectionPoint);
            // The hit counts when it lies within cornerRadius of the triangle, which widens the
            // accepted area by that margin around edges and corners. With a radius of 0, only
            // points that ClosestPoint returns unchanged pass.
            if (Vector3.DistanceSquared(closestPoint, intersectionPoint) <= cornerRadius * cornerRadius)
            {
                return t;
            }

            return null;
        }

        public float? Intersects(Ray ray)
        {
            if (ray.Direction.LengthSquared() - 1.0f > 1e-2f)
                throw new ArgumentException("The direction of the ray must be normalized.", "ray");

            var normal = Vector3.Cross(P2 - P1, P3 - P1);
            normal.Normalize();

            var dot = Vector3.Dot(ray.Direction, normal);

            if (dot <= 0)
                return null;

            var distanceToPlane = Vector3.Dot(P1 - ray.Position, normal);

            if (distanceToPlane < 0f)
                return null;

            var t = distanceToPlane / dot;

            var intersectionPoint = ray.Position + ray.Direction * t;
            // The plane point is tested against the exact triangle, with no margin.
            if (PointInsideTriangle(intersectionPoint))
            {
                return t;
            }

            return null;
        }

        public static Triangle Transform(Triangle triangle, Matrix transformation)
        {
            Triangle result;
            // Each corner is transformed on its own, including any translation in the matrix.
            result.P1 = Vector3.Transform(triangle.P1, transformation);
            result.P2 = Vector3.Transform(triangle.P2, transformation);
            result.P3 = Vector3.Transform(triangle.P3, transformation);
            return result;
        }

        public static Triangle Transform(Triangle triangle, Quaternion rotation)
        {
            Triangle result;
            // Rotates each corner about the origin, not about the triangle's center.
            result.P1 = Vector3.Transform(triangle.P1, rotation);
            result.P2 = Vector3.Transform(triangle.P2, rotation);
            result.P3 = Vector3.Transform(triangle.P3, rotation);
            return result;
        }
    }
}
