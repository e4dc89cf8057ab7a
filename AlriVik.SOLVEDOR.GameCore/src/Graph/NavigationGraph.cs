using QuikGraph;

namespace AlriVik.SOLVEDOR.GameCore.Graph
{
    /// <summary>
    /// NavigationGraph is a graph representing the world of the game.
    /// </summary>
    internal class NavigationGraph : UndirectedGraph<NavGraphNode, NavGraphEdge>
    {
        #region Constructors
        public NavigationGraph()
        {
        }
        #endregion
    }
}
