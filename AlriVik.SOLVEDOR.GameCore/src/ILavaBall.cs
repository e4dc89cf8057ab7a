/*
 * Describes a lava ball as a sphere given by a center and a radius.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface ILavaBall
    {
        Vector3 Center { get; }
        float Radius { get; }
    }
}
