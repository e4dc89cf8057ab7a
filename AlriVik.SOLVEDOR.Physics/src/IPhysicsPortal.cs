/*
 * Describes a portal as two ends, each exposing a transformation, width, height and a Quad.
 */
using Microsoft.Xna.Framework;

using AlriVik.SOLVEDOR.Framework;



namespace AlriVik.SOLVEDOR.Physics
{
    public interface IPhysicsPortal
    {
        IPhysicsPortalEnd PortalEnd1 { get; }

        IPhysicsPortalEnd PortalEnd2 { get; }
    }



    public interface IPhysicsPortalEnd
    {
        Matrix Transformation { get; }

        float Width { get; }

        float Height { get; }

        Quad Quad { get; }
    }
}
