/*
 * Describes a portal bullet by its portal color, position and direction.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IPortalBullet
    {
        DynamicPortalColor Color { get; }
        Vector3 Position { get; }
        Vector3 Direction { get; }
    }
}
