/*
 * Describes one portal end by a transformation matrix and a surface quad.
 */
using AlriVik.SOLVEDOR.Framework;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IPortalEnd
    {
        Matrix Transformation { get; }

        Quad Surface { get; }
    }
}
