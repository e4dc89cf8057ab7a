/*
 * Four corner points, with helpers that transform all of them by one matrix, bound them, average
 * them and measure the shortest edge.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Framework
{
    /// <summary>
    /// Four corners in order around the edge.
    /// </summary>
    public struct Quad
    {
        public Vector3 P1;
        public Vector3 P2;
        public Vector3 P3;
        public Vector3 P4;

        public Quad(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            P1 = p1;
            P2 = p2;
            P3 = p3;
            P4 = p4;
        }

        /// <summary>
        /// Each corner goes through the whole matrix, translation included, so this moves positions
        /// rather than directions.
        /// </summary>
        public static Quad Transform(Quad quad, Matrix matrix)
        {
            return new Quad(Vector3.Transform(quad.P1, matrix), Vector3.Transform(quad.P2, matrix),
                Vector3.Transform(quad.P3, matrix), Vector3.Transform(quad.P4, matrix));
        }

        public BoundingBox GetBounds()
        {
            return BoundingBox.CreateFromPoints(new[] { P1, P2, P3, P4 });
        }

        public Vector3 GetCenter()
        {
            // Plain average of the corners; for (0,0,0), (10,0,0), (10,10,0) and (0,10,0) the sum
            // is (20,20,0), giving (5,5,0).
            return (P1 + P2 + P3 + P4) / 4;
        }

        /// <summary>
        /// Measures only the edges between neighbouring corners, P4 back to P1 included, and never
        /// a diagonal, so the result is right only while the corners keep their order around the
        /// edge.
        /// </summary>
        public float ShortestSide()
        {
            return Math.Min(Math.Min(Vector3.Distance(P1, P2), Vector3.Distance(P2, P3)),
                Math.Min(Vector3.Distance(P3, P4), Vector3.Distance(P4, P1)));
        }
    }
}
