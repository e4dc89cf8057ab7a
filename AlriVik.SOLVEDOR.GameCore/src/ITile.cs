/*
 * Describes a level tile by its texture type, translation, size, shape and orientation quaternion.
 */
using AlriVik.SOLVEDOR.DataContracts;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore
{
    public interface ITile
    {
        TileTexture TileType { get; }

        Vector3 Translation { get; }

        Vector3 Size { get; }

        TileShape Shape { get; }

        Quaternion Orientation { get; }
    }
}
