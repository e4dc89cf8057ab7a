/*
 * Exposes a bullet's read-only position, direction and speed, plus events carrying what it
 * intersected.
 */
using System;
using Microsoft.Xna.Framework;




namespace AlriVik.SOLVEDOR.Physics
{
    public interface IPhysicsBullet
    {
        Vector3 Position { get; }

        Vector3 Direction { get; }

        float Speed { get; }

        event Action<BulletTriangleCollisionArgs> IntersectedTriangle;
        event Action<BulletSphereCollisionArgs> IntersectedSphere;
    }
}
