/*
 * Runs A* over a rectangular grid of caller-supplied cells and returns the list of positions from
 * start to end, or null when there is no route. The constructor wraps every cell in a PathNode
 * once. Search then reuses those nodes and a set of grid-sized maps on every call, resetting them
 * first, so calls on one instance must not overlap. During a search, the open map tracks which
 * nodes are open, the priority queue orders the same nodes by F, the closed map marks cells
 * already expanded, and m_CameFrom records each cell's best predecessor. ReconstructPath walks
 * m_CameFrom back from the goal. Moves go only up, left, right and down, and each cell but the
 * goal is asked whether it is walkable in the caller's context.
 */
using System;
using System.Collections.Generic;
using Quasar.Global;

namespace ChibiDracula.Logic.Path
{
    /// <summary>
    /// Class that represents the A* algorithm
    /// </summary>
    /// <typeparam name="TPathNode">Type with which to represent search</typeparam>
    /// <typeparam name="TUserContext">Type of the user context</typeparam>
    public class SpatialAStar<TPathNode, TUserContext> where TPathNode : IPathNode<TUserContext>
    {
        /// <summary>
        /// Path node helper for the A* 
        /// </summary>
        protected class PathNode : IPathNode<TUserContext>, IComparer<PathNode>, IIndexedObject
        {
            /// <summary>
            /// A shared instance handed to the priority queue only for its Compare method. Its user
            /// context is default and it is never placed in the grid.
            /// </summary>
            public static readonly PathNode Comparer = new PathNode(Int2.Zero, default(TPathNode));

            public TPathNode UserContext { get; internal set; }
            /// <summary>
            /// G is the cost from the start along the best known route, H is the heuristic estimate
            /// to the goal, and F is their sum. These live on the shared node objects and are
            /// overwritten whenever a search first opens a node.
            /// </summary>
            public double G { get; internal set;}
            public double H { get; internal set;}
            public double F { get; internal set;}
            public int Index { get; set; }
            
            public bool IsWalkable (TUserContext inContext)
            {
                return UserContext.IsWalkable(inContext);
            }
            
            public Int2 Pos { get; internal set;}
            
            /// <summary>
            /// Orders nodes by F alone, lower F first. Equal F gives 0, so ties are left to the
            /// queue.
            /// </summary>
            public int Compare(PathNode x, PathNode y)
            {
                if (x.F < y.F) return -1;
                if (x.F > y.F) return 1;
                return 0;
            }
            
            public PathNode (Int2 inPos, TPathNode inUserContext)
            {
                Pos = inPos;
                UserContext = inUserContext;
            }
        }

        /// <summary>
        /// Cells already expanded in the current search; they are never reopened in the same
        /// search.
        /// </summary>
        private OpenCloseMap m_ClosedSet;
        private OpenCloseMap m_OpenSet;
        private PriorityQueue<PathNode> m_OrderedOpenSet;
        /// <summary>
        /// Best known predecessor of each cell for the current search. Null marks the start cell or
        /// a cell not yet reached.
        /// </summary>
        private PathNode[,] m_CameFrom;
        /// <summary>
        /// Holds every node that has received G, H and F during the current search, so scores read
        /// through it never come from an earlier search.
        /// </summary>
        private OpenCloseMap m_RuntimeGrid;
        /// <summary>
        /// One PathNode per cell, built once in the constructor and reused by every search.
        /// </summary>
        private PathNode[,] m_SearchSpace;

        /// <summary>
        /// Representation of the search space
        /// </summary>
        public TPathNode[,] SearchSpace { get; private set; }

        /// <summary>
        /// Gets the width of the search space
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Gets the height of the search space
        /// </summary>
        public int Height { get; private set; }

        private static readonly double SQRT_2 = Math.Sqrt(2);

        /// <summary>
        /// Creates a new A* instance for a particular search space
        /// </summary>
        /// <param name="inGrid">Grid of the search space</param>
        public SpatialAStar(TPathNode[,] inGrid)
        {
            SearchSpace = inGrid;
            // The grid is indexed [x, y], so the first dimension is the width and the second is
            // the height.
            Width = inGrid.GetLength(0);
            Height = inGrid.GetLength(1);

            m_SearchSpace = new PathNode[Width, Height];
            m_ClosedSet = new OpenCloseMap(Width, Height);
            m_OpenSet = new OpenCloseMap(Width, Height);
            m_CameFrom = new PathNode[Width, Height];
            m_RuntimeGrid = new OpenCloseMap(Width, Height);
            m_OrderedOpenSet = new PriorityQueue<PathNode>(PathNode.Comparer);

            // allocate search space
            for (int x = 0; x < Width; x += 1)
            {
                for (int y = 0; y < Height; y += 1)
                {
                    // Every cell must be non-null; a single null cell aborts construction with
                    // ArgumentNullException.
                    if (inGrid[x,y] == null)
                        throw new ArgumentNullException();
                    m_SearchSpace[x, y] = new PathNode(new Int2(x, y), inGrid[x,y]);
                }
            }
        }

        /// <summary>
        /// Computes the heuristic cost using the euclidean distance
        /// </summary>
        /// <param name="inStart">Looping start node</param>
        /// <param name="inEnd">Searched for reference node</param>
        /// <returns>Euclidean distance</returns>
        protected virtual double Heuristic(PathNode inStart, PathNode inEnd)
        {
            // Straight-line distance between cell positions, e.g. (0,0) to (3,4) gives sqrt(9 +
            // 16) = 5. With only unit orthogonal moves, it never exceeds the real number of steps
            // between two cells.
            return Math.Sqrt
            (
                (inStart.Pos.X - inEnd.Pos.X) * (inStart.Pos.X - inEnd.Pos.X) +
                (inStart.Pos.Y - inEnd.Pos.Y) * (inStart.Pos.Y - inEnd.Pos.Y)
            );
        }

        /// <summary>
        /// The distance between two neighbors nodes
        /// </summary>
        /// <param name="inStart">First neighbor</param>
        /// <param name="inEnd">Second neighbor</param>
        /// <returns>Distance within adjacent tiles</returns>
        protected virtual double NeighborDistance(PathNode inStart, PathNode inEnd)
        {
            // Returns 1 for orthogonal neighbours and 0 for the same cell; any pair whose deltas
            // sum above 2 throws. Because StoreNeighborNodes only supplies orthogonal cells,
            // Search always gets 1 here unless a subclass overrides this.
            int deltaX = Math.Abs(inStart.Pos.X - inEnd.Pos.X);
            int deltaY = Math.Abs(inStart.Pos.Y - inEnd.Pos.Y);
            switch (deltaX + deltaY)
            {
                case 1: // axis aligned
                    return 1;
                case 2: // diagonal
                    return SQRT_2;
                case 0: // Same place
                    return 0;
                default: // Not adjacent
                    throw new Exception();
            }
        }
        
        /// <summary>
        /// Starts a search and gets the path
        /// </summary>
        /// <param name="inStartNode">Search starting point</param>
        /// <param name="inEndNode">Search end point</param>
        /// <param name="inUserContext">User context that should be used for the search.
        /// It defines the context in which walkability is evaluated</param>
        /// <returns>If any path, returns 
        /// a list of Int2 including start and end node, otherwise null.</returns>
        public List<Int2> Search (Int2 inStartNode, Int2 inEndNode, TUserContext inUserContext)
        {
            // Coordinates outside the grid make these indexers throw IndexOutOfRangeException. The
            // start cell itself is never tested for walkability.
            PathNode start_node = m_SearchSpace[inStartNode.X, inStartNode.Y];
            PathNode end_node = m_SearchSpace[inEndNode.X, inEndNode.Y];

            // When start and end are the same cell, a one-element list is returned at once,
            // without checking walkability or touching the search state.
            if (start_node == end_node) 
            {
                return new List<Int2>(new Int2[]{start_node.Pos});
            }

            // Reused for every expanded node. StoreNeighborNodes overwrites all four slots,
            // writing null where the grid edge leaves no neighbour.
            PathNode[] neighbors = new PathNode[4];

            // All four structures still hold state from the previous call and must be emptied
            // before the start node is added.
            m_ClosedSet.Clear();
            m_OpenSet.Clear();
            m_RuntimeGrid.Clear();
            m_OrderedOpenSet.Clear();

            // Predecessors left from an earlier search would otherwise splice old routes into
            // ReconstructPath.
            for (int x = 0; x < Width; x += 1)
            {
                for (int y = 0; y < Height; y += 1)
                {
                    m_CameFrom[x, y] = null;
                }
            }

            // Only the start node's scores are set by hand; every other node gets its scores when
            // it is first opened below.
            start_node.G = 0;
            start_node.H = Heuristic(start_node, end_node);
            start_node.F = start_node.H;

            // The start node goes into the open map, the queue and the runtime grid together. The
            // open map and the queue must always hold the same nodes, because the loop tests the
            // map but takes nodes from the queue.
            m_OpenSet.Add(start_node);
            m_OrderedOpenSet.Push(start_node);
            m_RuntimeGrid.Add(start_node);

            while (!m_OpenSet.IsEmpty)
            {
                // The goal is recognised when it is popped, not when it is first seen as a
                // neighbour, so any later improvement to its predecessor still counts.
                PathNode current_node = m_OrderedOpenSet.Pop();
                if (current_node == end_node)
                {
                    // The walk starts at the goal's predecessor and stops at the start, whose
                    // entry is null, so the list runs start-first; the goal is then appended.
                    // Example: start (0,0) and goal (2,0) via (1,0): the walk yields (0,0),(1,0),
                    // and appending gives (0,0),(1,0),(2,0).
                    List<Int2> shortest_path = ReconstructPath(m_CameFrom, m_CameFrom[end_node.Pos.X, end_node.Pos.Y]);
                    shortest_path.Add(end_node.Pos);
                    return shortest_path;
                }

                // Moving the node from the open map to the closed map keeps the open map's Count
                // in step with the queue after the Pop.
                m_OpenSet.Remove(current_node);
                m_ClosedSet.Add(current_node);

                // Neighbours arrive in up, left, right, down order; the null slots left for grid
                // edges are skipped below.
                StoreNeighborNodes(current_node, neighbors);

                foreach (PathNode neighbor in neighbors)
                {
                    if (neighbor == null) 
                        continue;

                    // Walkability is judged by the cell's own user context against the caller's
                    // context, so the same grid can answer different queries. The goal is let in
                    // even where it is not walkable (a noise at a standing obstacle).
                    if (neighbor != end_node && !neighbor.UserContext.IsWalkable(inUserContext))
                        continue;
                    // Closed cells are already final and are skipped even if this route reaches
                    // them.
                    if (m_ClosedSet.Contains(neighbor))
                        continue;

                    bool betterPath;
                    // Cost to the neighbour through the current node. The current node is always
                    // in the runtime grid, because it was scored before it was pushed.
                    double tentative_g_score = m_RuntimeGrid[current_node].G + NeighborDistance(current_node, neighbor);
                    bool newNode = false;
                    // A node not yet open is opened with this route as its first route. A node
                    // already open is only updated when the new G is strictly lower, so an equal
                    // cost keeps the older predecessor.
                    if (!m_OpenSet.Contains(neighbor))
                    {
                        m_OpenSet.Add(neighbor);
                        betterPath = true;
                        newNode = true;
                    }
                    else if (tentative_g_score < m_RuntimeGrid[neighbor].G)
                    {
                        betterPath = true;
                    }
                    else
                    {
                        betterPath = false;
                    }
                    
                    if (betterPath)
                    {
                        m_CameFrom[neighbor.Pos.X, neighbor.Pos.Y] = current_node;
                        // A node opened for the first time is added to the runtime grid; after
                        // that, its stored scores are overwritten with this search's values.
                        if (!m_RuntimeGrid.Contains(neighbor))
                        {
                            m_RuntimeGrid.Add(neighbor);
                        }
                        m_RuntimeGrid[neighbor].G = tentative_g_score;
                        m_RuntimeGrid[neighbor].H = Heuristic(neighbor, end_node);
                        m_RuntimeGrid[neighbor].F = m_RuntimeGrid[neighbor].G
                                           + m_RuntimeGrid[neighbor].H;
                        // New nodes are pushed. Nodes already queued get Update, so the queue can
                        // reorder them by their lowered F.
                        if (newNode)
                        {
                            m_OrderedOpenSet.Push(neighbor);
                        }
                        else
                        {
                            m_OrderedOpenSet.Update(neighbor);
                        }
                    }
                }
            }

            // The open set ran empty without the goal being popped, so no route exists in this
            // context.
            return null;
        }

        /// <summary>
        /// Returns the positions from the start to the given node. It follows m_CameFrom back and
        /// adds each position on the way out of the recursion, so the list comes out start-first.
        /// Recursion depth equals the path length.
        /// </summary>
        private List<Int2> ReconstructPath(PathNode[,] came_from, PathNode current_node)
        {
            List<Int2> return_value = new List<Int2>();
            ReconstructPathRecursive(came_from, current_node, return_value);
            return return_value;
        }

        private void ReconstructPathRecursive(PathNode[,] came_from, PathNode current_node, List<Int2> result)
        {
            PathNode parent_node = came_from[current_node.Pos.X, current_node.Pos.Y];
            if (parent_node != null)
            {
                ReconstructPathRecursive(came_from, parent_node, result);
                result.Add(current_node.Pos);
                return;
            }
            result.Add(current_node.Pos);
        }
        
        /// <summary>
        /// Fills the four slots in up, left, right, down order with the adjacent cells, or with
        /// null where the cell lies on the matching edge. Up means y - 1.
        /// </summary>
        private void StoreNeighborNodes(PathNode inAround, PathNode[] inNeighbors)
        {
            int x = inAround.Pos.X;
            int y = inAround.Pos.Y;
            
            if (y > 0) // UP
            {
                inNeighbors[0] = m_SearchSpace[x, y - 1];
            }
            else
            {
                inNeighbors[0] = null;
            }

            if (x > 0) // LEFT
            {
                inNeighbors[1] = m_SearchSpace[x - 1, y];
            }
            else
            {
                inNeighbors[1] = null;
            }

            if (x < Width - 1) // RIGHT
            {
                inNeighbors[2] = m_SearchSpace[x + 1, y];
            }
            else
            {
                inNeighbors[2] = null;
            }

            if (y < Height - 1) // DOWN
            {
                inNeighbors[3] = m_SearchSpace[x, y + 1];
            }
            else
            {
                inNeighbors[3] = null;
            }
        }

        /// <summary>
        /// Map of the open and close nodes
        /// </summary>
        private class OpenCloseMap
        {
            /// <summary>
            /// One slot per cell, holding the node there or null. A node is found by its position,
            /// not by identity.
            /// </summary>
            private PathNode[,] m_Map;

            public int Width { get; private set; }
            public int Height { get; private set; }
            public int Count { get; private set; }

            /// <summary>
            /// Gets an index at a particular position of the map
            /// </summary>
            /// <param name="x">X position of index</param>
            /// <param name="y">Y position of index</param>
            /// <returns>The item if any, otherwise null</returns>
            public PathNode this [int x, int y]
            {
                get { return m_Map[x, y]; }
            }

            /// <summary>
            /// Gets the item at the position of a node
            /// </summary>
            /// <param name="Node">Node whose position is looked up</param>
            /// <returns>The item if any, otherwise null</returns>
            public PathNode this [PathNode Node]
            {
                get { return m_Map[Node.Pos.X, Node.Pos.Y]; }
            }

            /// <summary>
            /// Whether the map is empty
            /// </summary>
            public bool IsEmpty
            {
                get { return Count == 0; }
            }

            /// <summary>
            /// Creates a new open-close map
            /// </summary>
            /// <param name="inWidth">Width</param>
            /// <param name="inHeight">Height</param>
            public OpenCloseMap(int inWidth, int inHeight)
            {
                m_Map = new PathNode[inWidth, inHeight];
                
                Width = inWidth;
                Height = inHeight;
            }

            /// <summary>
            /// Adds a node to the map
            /// </summary>
            /// <param name="inValue">Node to add</param>
            public void Add (PathNode inValue)
            {
                // Count grows on every call, so callers must add only nodes not already present.
                // Search either checks Contains first or adds right after Clear.
                Count += 1;
                m_Map[inValue.Pos.X, inValue.Pos.Y] = inValue;
            }

            /// <summary>
            /// Checks whether the map contains a node
            /// </summary>
            /// <param name="inValue">Node to lookup</param>
            /// <returns>True when node is found</returns>
            public bool Contains (PathNode inValue)
            {
                // Only tests whether the slot at the node's position is occupied.
                PathNode node = m_Map[inValue.Pos.X, inValue.Pos.Y];
                if (node == null)
                    return false;
                return true;
            }

            /// <summary>
            /// Removes a node from the map
            /// </summary>
            /// <param name="inValue">Node to remove</param>
            public void Remove (PathNode inValue)
            {
                // Count falls on every call, so callers must remove only nodes that are present.
                Count -= 1;
                m_Map[inValue.Pos.X, inValue.Pos.Y] = null;
            }

            /// <summary>
            /// Clears the entire map
            /// </summary>
            public void Clear ()
            {
                // Resets Count and empties every slot, which costs one pass over the whole grid
                // per call.
                Count = 0;

                for (int x = 0; x < Width; x += 1)
                {
                    for (int y = 0; y < Height; y += 1)
                    {
                        m_Map[x, y] = null;
                    }
                }
            }
        }
    }
}
