using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.GameCore.Graph
{
    /// <summary>
    /// Graph node that links a tile with a spatial position
    /// </summary>
    class NavGraphNode
    {
        public ITile Tile { get; private set; }
        public Vector3 Position { get; private set; }

        /// <summary>
        /// Both properties are set only here, so a node is immutable. With no Equals override, two
        /// nodes at the same position are still distinct.
        /// </summary>
        public NavGraphNode(ITile tile, Vector3 position)
        {
            Tile = tile;
            Position = position;
        }
    }

}
