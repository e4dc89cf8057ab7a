/*
 * Exposes a laser bullet's position, travel direction and color.
 */
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface ILaserBullet
    {
        Vector3 Position { get; }
        Vector3 Direction { get; }
        Color Color { get; }
    }
}
