/*
 * Describes a box region with movable bounds, raising paired enter and exit events for spheres and
 * for bullets.
 */
using System;
using Microsoft.Xna.Framework;




namespace AlriVik.SOLVEDOR.Physics
{
    public interface IPhysicsBoxZone
    {
        BoundingBox Bounds { get; set; }


        event Action<IPhysicsSphere> EllipsoidEntered;
        event Action<IPhysicsSphere> EllipsoidExited;

        event Action<IPhysicsBullet> BulletEntered;
        event Action<IPhysicsBullet> BulletExited;
    }
}
