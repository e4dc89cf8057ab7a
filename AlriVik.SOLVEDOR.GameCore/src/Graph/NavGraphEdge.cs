using QuikGraph;

namespace AlriVik.SOLVEDOR.GameCore.Graph
{
    /// <summary>
    /// NavGraphEdge represents the edges of the navigation graph.
    /// </summary>
    internal class NavGraphEdge : Edge<NavGraphNode>
    {
        #region Constructors
        public NavGraphEdge(NavGraphNode source, NavGraphNode target)
            : base(source, target)
        {
        }
        #endregion

    }
}
