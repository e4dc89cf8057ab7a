/*
 * Adds integer tile coordinates to a static portal end.
 */
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface IStaticPortalEnd: IPortalEnd
    {
        IntVector3 TileCoordinates { get; }
    }
}
