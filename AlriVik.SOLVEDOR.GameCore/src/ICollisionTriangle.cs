/*
 * Exposes one collision triangle both as three separate corner points and as a single Triangle
 * value.
 */
using AlriVik.SOLVEDOR.Framework;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface ICollisionTriangle
    {
        Vector3 P1 { get; }
        
        Vector3 P2 { get; }
        
        Vector3 P3 { get; }
        
        Triangle Points { get; }
    }
}
