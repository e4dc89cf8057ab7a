/*
 * Read-only view of one TileData record; translation and size are converted to Vector3 on every
 * read.
 */
namespace AlriVik.SOLVEDOR.GameCore.Internal
{
	using AlriVik.SOLVEDOR.DataContracts;
	using Microsoft.Xna.Framework;

	internal sealed class Tile : ITile
	{
		private readonly TileData tileData;

		public Tile(TileData tileData)
		{
			this.tileData = tileData;
		}

		public TileTexture TileType
		{
			get { return tileData.Texture; }
		}

		public Vector3 Translation
		{
			get { return tileData.Translation.ToVector3(); }
		}

		/// <summary>
		/// Size is read from the TileData type, not from this tile's record, so every tile reports
		/// the same size.
		/// </summary>
		public Vector3 Size
		{
			get { return TileData.Size.ToVector3(); }
		}

		public TileShape Shape
		{
			get { return tileData.Shape; }
		}

		public Quaternion Orientation
		{
			get { return tileData.Rotation; }
		}

	}
}
