/*
 * Spider-specific rules for the PathPlanner built from the level tiles. A node counts only if it
 * is on a metal tile and the base rules also accept it, and a move is allowed only between two
 * nodes that share an edge or a face.
 */
namespace AlriVik.SOLVEDOR.GameCore.NPC.Spider
{
    using System.Collections.Generic;
    using System.Linq;
    using AlriVik.SOLVEDOR.DataContracts;
    using AlriVik.SOLVEDOR.GameCore.Graph;

    internal class SpiderPathPlanner : PathPlanner
    {
        public SpiderPathPlanner(IEnumerable<ITile> levelData)
            : base(levelData)
        { }

        /// <summary>
        /// Only nodes on metal tiles are kept, in addition to the base planner's rules.
        /// </summary>
        protected override bool IsValidNode(NavGraphNode node)
        {
            return node.Tile.TileType == TileTexture.Metal
                   && base.IsValidNode(node);
        }

        protected override bool IsTraversable(NavGraphNode sourceNode, NavGraphNode destinationNode)
        {
            return this.ShareEdge(sourceNode, destinationNode) || this.ShareFace(sourceNode, destinationNode);
        }

        /// <summary>
        /// Copies the path into a list with the edges in their original order.
        /// </summary>
        internal IEnumerable<NavGraphEdge> SmoothPath(IEnumerable<NavGraphEdge> pathToPlayer)
        {
            List<NavGraphEdge> newPathToPlayer = pathToPlayer.ToList();
            return newPathToPlayer;
        }
    }
}
