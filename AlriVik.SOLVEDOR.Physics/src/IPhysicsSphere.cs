/*
 * A body that adds a settable center and a read-only radius.
 */
using Microsoft.Xna.Framework;




namespace AlriVik.SOLVEDOR.Physics
{
    public interface IPhysicsSphere
        : IPhysicsBody
    {
        Vector3 Center { get; set; }

        float Radius { get; }
    }
}
