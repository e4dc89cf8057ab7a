/*
 * Holds the tile shapes, textures and the per-tile record of grid position, texture, shape and
 * rotation that LevelData turns into collision, portal and rubber faces; tiles sharing a face have
 * that face dropped there.
 */
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.DataContracts
{
    public enum TileShape
    {
        Cube,
        Ramp,
        Slab
    }

    /// <summary>
    /// Texture picks the face lists a tile joins: Lava, Rubber and both turrets give no collision
    /// faces, only Metal gives portal faces, and only Rubber gives rubber faces.
    /// </summary>
    public enum TileTexture
    {
        Metal,
        Wood,
        Brick,
        Concrete,
        Lava,
        Rubber,
        SixSidedTurret,
        RotatingTurret,
        None,
        MoveMarker
    }

    public sealed class TileData
    {
        /// <summary>
        /// Tiles are 10 units on a side, with a half-size of 5, matching the ±5 offsets used for
        /// their faces.
        /// </summary>
        private static readonly IntVector3 size = new IntVector3(10);
        private static readonly int halfSize = 5;

        private IntVector3 translation = new IntVector3();
        private TileTexture texture = TileTexture.Metal;
        private TileShape shape = TileShape.Cube;
        /// <summary>
        /// Defaults to an all-zero quaternion, not identity, when the parameterless constructor is
        /// used.
        /// </summary>
        private Quaternion rotation;

        public static IntVector3 Size { get { return size; } }
        public IntVector3 Translation { get { return translation; } set { translation = value; } }
        public TileTexture Texture { get { return texture; } set { texture = value; } }
        public TileShape Shape { get { return shape; } set { shape = value; } }
        /// <summary>
        /// Only Ramp tiles use this for their corners; Cube faces ignore it.
        /// </summary>
        public Quaternion Rotation { get { return rotation; } set { rotation = value; } }

        public TileData() { }

        public TileData(IntVector3 translation, TileTexture texture, TileShape shape, Quaternion rotation)
        {
            this.translation = translation;
            this.texture = texture;
            this.shape = shape;
            this.rotation = rotation;
        }

        /// <summary>
        /// Passes Quaternion.Identity, unlike the parameterless constructor, so a Ramp built this
        /// way keeps its unrotated corner offsets.
        /// </summary>
        public TileData(IntVector3 translation, TileTexture texture, TileShape shape)
            : this(translation, texture, shape, Quaternion.Identity)
        {
        }
    }
}
