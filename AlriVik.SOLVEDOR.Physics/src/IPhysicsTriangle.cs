/*
 * Exposes a triangle's three corners, also together as a Triangle value, plus an adjustable
 * bounciness and a sphere-collision event.
 */
using System;
using Microsoft.Xna.Framework;

using AlriVik.SOLVEDOR.Framework;



namespace AlriVik.SOLVEDOR.Physics
{
    public interface IPhysicsTriangle
    {
        Vector3 P1 { get; }

        Vector3 P2 { get; }

        Vector3 P3 { get; }

        float Bounciness { get; set; }

        Triangle Points { get; }


        event Action<TriangleSphereCollisionArgs> EllipsoidCollided;
    }
}
