/*
 * Declares a simulated body's settable state: orientation, mass, bounce, velocity and movement
 * acceleration. It also exposes read-only ground contact and events for sphere collisions and
 * portal passage.
 */
using System;
using Microsoft.Xna.Framework;




namespace AlriVik.SOLVEDOR.Physics
{
    public interface IPhysicsBody
    {
        Matrix Rotation { get; set; }


        float Mass { get; set; }

        float Bounciness { get; set; }

        float VelocityMultiplier { get; set; }

        Vector3 Velocity { get; set; }

        bool IsOnGround { get; }

        bool IsSticky { get; set; }

        Vector3 MoveAcceleration { get; set; }

        event Action<SphereSphereCollisionArgs> SphereCollided;
        event Action<IPhysicsPortal> Portaled;
    }
}
