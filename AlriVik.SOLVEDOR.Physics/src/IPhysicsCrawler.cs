/*
 * Declares a body that reports a position, a current triangle and an orientation. It is steered
 * through a settable move direction, speed and velocity control, and turned with LookTowards.
 */
using Microsoft.Xna.Framework;

using AlriVik.SOLVEDOR.Framework;



namespace AlriVik.SOLVEDOR.Physics
{
    public interface IPhysicsCrawler
    {
        Vector3 Position { get; }

        IPhysicsTriangle Triangle { get; }

        Matrix Orientation { get; }

        MoveDirection MoveDirection { get; set; }

        Vector3 Velocity { get; }

        float MoveSpeed { get; set; }

        float VelocityControl { get; set; }

        void LookTowards(Vector3 position);
    }
}
