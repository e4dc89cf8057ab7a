/*
 * Holds two endpoints as a plain mutable value, with no length or direction logic.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Framework
{
    public struct LineSegment
    {
        public Vector3 P1;
        public Vector3 P2;

        public LineSegment(Vector3 p1, Vector3 p2)
        {
            P1 = p1;
            P2 = p2;
        }
    }
}
