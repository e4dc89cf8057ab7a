using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.GameCore.Graph;
using QuikGraph.Algorithms;

namespace AlriVik.SOLVEDOR.GameCore.NPC
{
    abstract class PathPlanner
    {
        //object stores the nav connectivity (map) of the scene
        public NavigationGraph navGraph;
        //store the objects for gameplay purposes (collision)
        private IEnumerable<ITile> tiles; 
        //store the available dimensions
        private static readonly AlriVik.SOLVEDOR.Framework.IntVector3 Size = new AlriVik.SOLVEDOR.Framework.IntVector3(10);

    public PathPlanner(IEnumerable<ITile> levelData)
    {
        // The graph and tile list must be set before AddTile runs, because IsValidNode and
        // IsCovered read them.
        navGraph = new NavigationGraph();
        tiles = levelData;

        //iterate over the ITiles of the level
        foreach (ITile t in levelData)
        {
            AddTile(navGraph, t);
        }
    }

    /// <summary>
    /// predicate deciding whether a connection between two nodes can be traversed;
    /// derived planners supply their own rules
    /// </summary>
    protected abstract bool IsTraversable(NavGraphNode sourceNode, NavGraphNode destinationNode);

    #region Helpers
    /// <summary>
    /// Determines if the two nodes share a common surface
    /// </summary>
    /// <param name="sourceNode">source node</param>
    /// <param name="destinationNode">dest. node</param>
    /// <returns></returns>
    public bool ShareFace(NavGraphNode sourceNode, NavGraphNode destinationNode)
    {
        // Nodes one tile width apart count as sharing a face; with Size.X 1 the distance must be
        // about 1.0, within the 1% tolerance.
        return nearlyEqual((Vector3.Subtract(sourceNode.Position, destinationNode.Position)).Length(), AlriVik.SOLVEDOR.DataContracts.TileData.Size.X);
    }

    /// <summary>
    /// Determines if the two nodes share a common edge
    /// </summary>
    public bool ShareEdge(NavGraphNode sourceNode, NavGraphNode destinationNode)
    {
        // With Size.X 1 this is about 0.707, the distance between two adjacent face centres of one
        // cube, e.g. (0.5,0,0) and (0,0.5,0).
        return nearlyEqual((Vector3.Subtract(sourceNode.Position, destinationNode.Position)).Length(), (float)(AlriVik.SOLVEDOR.DataContracts.TileData.Size.X / Math.Sqrt(2.0)));
    }

    /// <summary>
    /// use to test floats whereby absolute error is not very useful, but the
    /// floats are close enough
    /// </summary>
    protected static bool nearlyEqual(float a, float b)
    {
            float absA = Math.Abs(a);
            float absB = Math.Abs(b);
            float diff = Math.Abs(a - b);

            // If either value is zero a relative error is meaningless, so an absolute tolerance of
            // 0.0001 applies instead.
            if (a * b == 0)
            {
                return (diff < (0.0001f));
            }

            // for tiles, 1% error is close enough
            return ((diff / (absA + absB)) < 0.01f);
    }

    /// <summary>
    /// Determines if node is covered by another tile (not a 100% reliable test)
    /// </summary>
    /// <param name="node">the node to test if covered</param>
    /// <returns></returns>
    protected bool IsCovered(NavGraphNode node)
    {
        //move the position to the centre of the neighbouring tile beyond this face
        Vector3 offsetNodePosition = node.Position + node.Position - node.Tile.Translation;

        //test if some other tile is at this position  
        foreach (ITile t in tiles)
        {
            Vector3 difference = Vector3.Subtract(t.Translation, offsetNodePosition);
            // Comparing with zero always takes the absolute 0.0001 branch, so centres must nearly
            // coincide.
            if (nearlyEqual(difference.LengthSquared(), 0))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Overridden should the test character type be able to pass over ramp connections
    /// </summary>
    /// <param name="node">the node to test for validity</param>
    /// <returns>true if valid</returns>
    protected virtual bool IsValidNode(NavGraphNode node)
    {
        return !(IsCovered(node));
    }
    #endregion

    #region Internal Class Initialisation Methods
    /// <summary>
    /// Add a tile to the level map
    /// </summary>
    /// <param name="navGraph">a NavigationGraph</param>
    /// <param name="tile">the tile to be analysed and added</param>
    private void AddTile(NavigationGraph navGraph, ITile tile)
    {
        IEnumerable<NavGraphNode> graphNodes = GetNodes(tile);
        foreach (NavGraphNode n in graphNodes)
        {
            // Covered faces never enter the graph and never get edges.
            if (IsValidNode(n))
            {
                navGraph.AddVertex(n);
                // n is already a vertex here, so this loop also tests n against itself. Edges
                // always run from existing nodes to the new one.
                foreach (NavGraphNode n1 in navGraph.Vertices)
                {
                    //test to see if the nodes can share either a face or an edge 
                    //and will fit through the connection
                    if (IsTraversable(n1, n))
                    {
                        NavGraphEdge e = new NavGraphEdge(n1, n);
                        navGraph.AddEdge(e);
                    }
                }
            }
        }
    }


    /// <summary>
    /// determines the nearest node to a supplied vector3 given the graph map
    /// </summary>
    /// <param name="currentPosition">the supplied vec3</param>
    /// <returns>the found nearest NavGraphnode to currentPosition</returns>
    public NavGraphNode GetNearestNode(Vector3 currentPosition)
    {
        // An empty graph returns null. On equal distances the first node enumerated wins.
        float nearestDist = float.PositiveInfinity;
        NavGraphNode nearestNode = null;
        foreach (NavGraphNode n in navGraph.Vertices)
        {
            Vector3 nPosition = n.Position;
            float currentDistance = Vector3.Distance(currentPosition, nPosition);
            if (currentDistance < nearestDist)
            {
                nearestDist = currentDistance;
                nearestNode = n;
            }
        }
        return nearestNode;
    }

    /// <summary>
    /// The shortest route, by NodeDistance, from the node nearest from to the node nearest to,
    /// each edge pointing along the route; null when there is no route
    /// </summary>
    public IEnumerable<NavGraphEdge> GetPath(Vector3 from, Vector3 to)
    {
        NavGraphNode start = GetNearestNode(from);
        NavGraphNode goal = GetNearestNode(to);
        IEnumerable<NavGraphEdge> edges;
        if (start == null || goal == null || !navGraph.ShortestPathsDijkstra(NodeDistance, start)(goal, out edges))
        {
            return null;
        }

        // The graph is undirected, so an edge may be stored the other way round.
        List<NavGraphEdge> path = new List<NavGraphEdge>();
        NavGraphNode current = start;
        foreach (NavGraphEdge e in edges)
        {
            path.Add(e.Source == current ? e : new NavGraphEdge(current, e.Source));
            current = path[path.Count - 1].Target;
        }
        return path;
    }

    /// <summary>
    /// Gets the nodes in this tile
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    private IEnumerable<NavGraphNode> GetNodes(ITile tile)
    {
        // Only cube tiles yield nodes; any other shape gives an empty set, so that tile adds
        // nothing to the graph.
        HashSet<NavGraphNode> nodes = new HashSet<NavGraphNode>();
        Vector3 v3Tile = tile.Translation;
        AlriVik.SOLVEDOR.DataContracts.TileShape shapetype = tile.Shape;

        //for cube tiles, add one node per face
        if (shapetype == DataContracts.TileShape.Cube)
        {
            nodes.Add(new NavGraphNode(tile, Vector3.Add(v3Tile, new Vector3(0.0f, 0.0f, tile.Size.Z / 2.0f))));
            nodes.Add(new NavGraphNode(tile, Vector3.Add(v3Tile, new Vector3(0.0f, 0.0f, -tile.Size.Z / 2.0f))));

            nodes.Add(new NavGraphNode(tile, Vector3.Add(v3Tile, new Vector3(0.0f, tile.Size.Y / 2.0f, 0.0f))));
            nodes.Add(new NavGraphNode(tile, Vector3.Add(v3Tile, new Vector3(0.0f, -tile.Size.Y / 2.0f, 0.0f))));

            nodes.Add(new NavGraphNode(tile, Vector3.Add(v3Tile, new Vector3(tile.Size.X / 2.0f, 0.0f, 0.0f))));
            nodes.Add(new NavGraphNode(tile, Vector3.Add(v3Tile, new Vector3(-tile.Size.X / 2.0f, 0.0f, 0.0f))));
        }

        return nodes;
    }


    /// <summary>
    /// return the euclidean distance between the two nodes of the edge,
    /// weighted by 1.5 when the nodes do not share a face
    /// </summary>
    private double NodeDistance(NavGraphEdge edge)
    {
        Vector3 p1 = edge.Source.Position;
        Vector3 p2 = edge.Target.Position;

        float euclideanDistance = Vector3.Distance(p1, p2);
        if (!ShareFace(edge.Source, edge.Target))
        {
            // Example with Size.X 1: a face pair at 1.0 keeps cost 1.0, while an edge pair at
            // 0.707 costs about 1.06.
            euclideanDistance *= 1.5f;
        }
        
        return euclideanDistance;
    }

    #endregion
}

///<summary>
/// This class augments the generic base to add a 'traversable' predicate to agents that
/// result in more intelligent behaviours (traverse, flee, attack)
/// These are not implemented in this framework, but should share the concepts here.
///</summary>
class GroundPathPlanner :  PathPlanner
{
    ///<summary>generic overridden constructor</summary>
    public GroundPathPlanner(IEnumerable<ITile> levelData)
                        : base(levelData)
    {
    }

    protected override bool IsTraversable(NavGraphNode sourceNode, NavGraphNode destinationNode)
    {
        return false;
    }
}
}
