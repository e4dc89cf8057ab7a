/*
 * Stores items by integer bounding box in a binary spatial tree and answers overlap queries. Each
 * node keeps the items that fit inside its box but in neither child. A leaf holding more than 8
 * items splits its box in two and pushes down the items that fit a half. Subtrees holding fewer
 * than 4 items fold back into one node. The root starts as the unit box at the origin and, while
 * an item lies outside it, is wrapped in a new root twice as large along one axis. Queries descend
 * only into nodes whose boxes meet the query box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using AlriVik.SOLVEDOR.Framework;



namespace AlriVik.SOLVEDOR.Physics.Internal
{
    internal class DynamicBSTItem
    {
    }



    /// <summary>
    /// An item's Bounds both place it and later find it, so the bounds must not change between Add
    /// and Remove.
    /// </summary>
    internal sealed class StaticBST<T> where T : StaticBSTItem
    {
        #region Private Classes

        /// <summary>
        /// MinNode and MaxNode are either both null or both set: split creates both, merge clears
        /// both, and the three-argument constructor sets both. Recursive walks rely on this and
        /// call MaxNode without checking it.
        /// </summary>
        private sealed class Node
        {
            #region Private Fields

            private readonly IntBoundingBox bounds;
            /// <summary>
            /// Items held at this node itself: every item of a leaf, or, in an inner node, the
            /// items that fit in neither child.
            /// </summary>
            private readonly List<T> items = new List<T>();

            #endregion Private Fields


            #region Private Methods

            /// <summary>
            /// Splits only a leaf with more than 8 items whose box is not a single unit cell. The
            /// new children are not split in turn here, so a child that receives 9 or more items
            /// waits until its next Add.
            /// </summary>
            private void EvaluateSplit()
            {
                IntVector3 size = bounds.Max - bounds.Min;

                if (size != IntVector3.One && items.Count > 8 && MinNode == null)
                {
                    IntBoundingBox bb1, bb2;
                    IntBoundingBox b = bounds;
                    b.SplitAboutLongestEdge(out bb1, out bb2);

                    MinNode = new Node(bb1);
                    MinNode.Parent = this;

                    MaxNode = new Node(bb2);
                    MaxNode.Parent = this;

                    //Move any items that can be fully contained by a sub node
                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        // Walks backwards so RemoveAt does not shift unvisited items. An item
                        // fitting both children goes to MinNode because it is tested first. Items
                        // straddling the split stay at this node.
                        if (MinNode.bounds.FullyContains(items[i].Bounds))
                        {
                            MinNode.items.Add(items[i]);
                            items.RemoveAt(i);
                        }
                        else if (MaxNode.bounds.FullyContains(items[i].Bounds))
                        {
                            MaxNode.items.Add(items[i]);
                            items.RemoveAt(i);
                        }
                    }
                }
            }

            /// <summary>
            /// Counts the whole subtree. Below 4, it pulls every descendant item into this node,
            /// drops both children, then lets the parent check too, so one removal can collapse
            /// several levels. Example: own items 2, children holding 1 and 0, ItemCount 3, so the
            /// node becomes a leaf with 3 items.
            /// </summary>
            private void EvaluateMerge()
            {
                if (ItemCount < 4)
                {
                    if (MinNode != null)
                    {
                        MinNode.ForEachItem(p => items.Add(p));
                        MaxNode.ForEachItem(p => items.Add(p));
                        MinNode = null;
                        MaxNode = null;
                    }

                    if (Parent != null)
                    {
                        Parent.EvaluateMerge();
                    }
                }
            }

            #endregion Private Methods


            #region Properties

            /// <summary>
            /// Recomputed by walking the whole subtree on every read.
            /// </summary>
            public int ItemCount => items.Count + (MinNode == null ? 0 : MinNode.ItemCount + MaxNode.ItemCount);


            public Node Parent
            {
                get;
                private set;
            }

            public Node MinNode
            {
                get;
                private set;
            }

            public Node MaxNode
            {
                get;
                private set;
            }

            public IntBoundingBox Bounds => bounds;

            #endregion Properties


            #region Methods

            public Node(IntBoundingBox bounds)
            {
                this.bounds = bounds;
            }

            /// <summary>
            /// Used when growing the tree: the two given nodes become children and take this node
            /// as their parent.
            /// </summary>
            public Node(IntBoundingBox bounds, Node minNode, Node maxNode)
            {
                this.bounds = bounds;

                MinNode = minNode;
                MinNode.Parent = this;

                MaxNode = maxNode;
                MaxNode.Parent = this;
            }

            /// <summary>
            /// Post-order, so children are balanced before this node checks for a merge and merges
            /// bubble up from the leaves. A leaf is left unchanged.
            /// </summary>
            public void Balance()
            {
                if (MinNode != null)
                {
                    MinNode.Balance();
                    if (MaxNode != null)
                    {
                        MaxNode.Balance();
                    }
                    EvaluateMerge();
                }
            }

            private void DoAdd(T item)
            {
                items.Add(item);
                EvaluateSplit();
            }

            /// <summary>
            /// Looks only in this node's own list. A successful removal can merge this subtree and
            /// its ancestors.
            /// </summary>
            private bool DoRemove(T item)
            {
                if (items.Remove(item))
                {
                    EvaluateMerge();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Adds an item, returns false if the item is out of bounds of this node, so it should be tried elsewhere
            /// </summary>
            public bool Add(T item)
            {
                // Tries MinNode first, then MaxNode, and keeps the item here only if neither child
                // fully contains it. Returns true once this box holds the item, wherever below it
                // lands.
                if (bounds.FullyContains(item.Bounds))
                {
                    if (MinNode == null)
                    {
                        DoAdd(item);
                    }
                    else if (!MinNode.Add(item) && !MaxNode.Add(item))
                    {
                        DoAdd(item);
                    }

                    return true;
                }
                return false;
            }

            /// <summary>
            /// Removes this item, if it exists within this node
            /// </summary>
            public bool Remove(T item)
            {
                // Follows the same containment test as Add, so only branches whose box holds the
                // item's current bounds are searched. Evaluation stops at the first list that held
                // the item.
                if (bounds.FullyContains(item.Bounds))
                {
                    if (MinNode == null)
                    {
                        return DoRemove(item);
                    }
                    return MinNode.Remove(item) || MaxNode.Remove(item) || DoRemove(item);
                }
                return false;
            }

            /// <summary>
            /// Calls an action for every item in this node and sub nodes
            /// </summary>
            public void ForEachItem(Action<T> action)
            {
                foreach (T item in items)
                {
                    action(item);
                }

                if (MinNode != null)
                {
                    MinNode.ForEachItem(action);
                    MaxNode.ForEachItem(action);
                }
            }

            /// <summary>
            /// Calls a given action for every item in the tree that intersects with the given bounds
            /// </summary>
            public void ForEachItemIntersecting(Action<T> action, IntBoundingBox intersectingBounds)
            {
                // Prunes whole subtrees whose box misses the query. Items in a visited node are
                // still tested one by one.
                if (bounds.Intersects(intersectingBounds))
                {
                    foreach (T item in items)
                    {
                        if (item.Bounds.Intersects(intersectingBounds))
                        {
                            action(item);
                        }
                    }

                    if (MinNode != null)
                    {
                        MinNode.ForEachItemIntersecting(action, intersectingBounds);
                        MaxNode.ForEachItemIntersecting(action, intersectingBounds);
                    }
                }
            }

            /// <summary>
            /// Writes each node's own item count, indented one level per tree depth, and restores
            /// the indent on return.
            /// </summary>
            public void TraceInfo()
            {
                Trace.IndentLevel++;

                Trace.WriteLine("Node: " + items.Count);

                if (MinNode != null)
                {
                    MinNode.TraceInfo();
                    MaxNode.TraceInfo();
                }

                Trace.IndentLevel--;
            }

            #endregion Methods
        }

        #endregion Private Classes


        #region Private Fields

        /// <summary>
        /// Replaced, never emptied, as the tree grows outward.
        /// </summary>
        private Node root;
        private int count;

        #endregion Private Fields


        #region Properties

        /// <summary>
        /// Walks the entire tree on each call.
        /// </summary>
        public int Count => root.ItemCount;

        #endregion Properties


        #region Constructors

        public StaticBST()
        {
            // The root box runs from (0,0,0) to (1,1,1). EvaluateSplit skips unit-size boxes, so
            // nothing splits until growth enlarges the root.
            root = new Node(new IntBoundingBox(IntVector3.Zero, IntVector3.One));
        }

        #endregion Constructors


        #region Methods
        /// <summary>
        /// Throws on null. Loops until the root box fully contains the item, doubling the root
        /// along one axis per pass. It then rebalances the whole tree, which can merge sparse nodes
        /// created by the growth.
        /// </summary>
        public void Add(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            while (!root.Add(item))
            {
                // Records on which sides the item sticks out of the current root box.
                bool AboveMaxX = item.Bounds.Max.X > root.Bounds.Max.X;
                bool AboveMaxY = item.Bounds.Max.Y > root.Bounds.Max.Y;
                bool AboveMaxZ = item.Bounds.Max.Z > root.Bounds.Max.Z;

                bool BelowMinX = item.Bounds.Min.X < root.Bounds.Min.X;
                bool BelowMinY = item.Bounds.Min.Y < root.Bounds.Min.Y;
                bool BelowMinZ = item.Bounds.Min.Z < root.Bounds.Min.Z;
                //We need to create new space, we do this by nesting the current root node into a new root node, and then expanding the root nodes bounds by doubling the size of the bounds in
                //the axis that the item is out of bounds of

                IntVector3 size = root.Bounds.Max - root.Bounds.Min;

                // Each flag is true when that axis is no longer than the other two, so ties set
                // several flags. Every branch below doubles one of the shortest axes, which keeps
                // the root close to cubic.
                bool xIsLongestEdge = size.X <= size.Y && size.X <= size.Z;
                bool yIsLongestEdge = size.Y <= size.X && size.Y <= size.Z;
                bool zIsLongestEdge = size.Z <= size.X && size.Z <= size.Y;

                IntBoundingBox b = root.Bounds;

                // An axis grows toward the side the item sticks out only if it is among the
                // shortest. Otherwise the last three branches grow the first shortest axis in the
                // positive direction. The old root and a new empty node of equal size become the
                // Min and Max children in coordinate order.
                if (AboveMaxX && xIsLongestEdge)
                {
                    IntVector3 newMax = new IntVector3(b.Max.X + size.X, b.Max.Y, b.Max.Z);
                    Node XNode = new(new IntBoundingBox(new IntVector3(b.Max.X, b.Min.Y, b.Min.Z), newMax));
                    root = new Node(new IntBoundingBox(b.Min, newMax), root, XNode);
                }
                else if (BelowMinX && xIsLongestEdge)
                {
                    // Example: root (0,0,0)-(1,1,1) and an item spanning (-3,0,0)-(0,1,1). This
                    // branch makes the root (-1,0,0)-(1,1,1). X is then the longest axis, so the
                    // fallbacks grow Y and then Z to size 2. With every side at 2, this branch
                    // runs again and gives (-3,0,0)-(1,2,2).
                    IntVector3 newMin = new IntVector3(b.Min.X - size.X, b.Min.Y, b.Min.Z);
                    Node XNode = new(new IntBoundingBox(newMin, new IntVector3(b.Min.X, b.Max.Y, b.Max.Z)));
                    root = new Node(new IntBoundingBox(newMin, b.Max), XNode, root);
                }
                else if (AboveMaxY && yIsLongestEdge)
                {
                    IntVector3 newMax = new IntVector3(b.Max.X, b.Max.Y + size.Y, b.Max.Z);
                    Node YNode = new(new IntBoundingBox(new IntVector3(b.Min.X, b.Max.Y, b.Min.Z), newMax));
                    root = new Node(new IntBoundingBox(b.Min, newMax), root, YNode);
                }
                else if (BelowMinY && yIsLongestEdge)
                {
                    IntVector3 newMin = new IntVector3(b.Min.X, b.Min.Y - size.Y, b.Min.Z);
                    Node YNode = new(new IntBoundingBox(newMin, new IntVector3(b.Max.X, b.Min.Y, b.Max.Z)));
                    root = new Node(new IntBoundingBox(newMin, b.Max), YNode, root);
                }
                else if (AboveMaxZ && zIsLongestEdge)
                {
                    IntVector3 newMax = new IntVector3(b.Max.X, b.Max.Y, b.Max.Z + size.Z);
                    Node ZNode = new(new IntBoundingBox(new IntVector3(b.Min.X, b.Min.Y, b.Max.Z), newMax));
                    root = new Node(new IntBoundingBox(b.Min, newMax), root, ZNode);
                }
                else if (BelowMinZ && zIsLongestEdge)
                {
                    IntVector3 newMin = new IntVector3(b.Min.X, b.Min.Y, b.Min.Z - size.Z);
                    Node ZNode = new(new IntBoundingBox(newMin, new IntVector3(b.Max.X, b.Max.Y, b.Min.Z)));
                    root = new Node(new IntBoundingBox(newMin, b.Max), ZNode, root);
                }
                else if (xIsLongestEdge)
                {
                    IntVector3 newMax = new IntVector3(b.Max.X + size.X, b.Max.Y, b.Max.Z);
                    Node XNode = new(new IntBoundingBox(new IntVector3(b.Max.X, b.Min.Y, b.Min.Z), newMax));
                    root = new Node(new IntBoundingBox(b.Min, newMax), root, XNode);
                }
                else if (yIsLongestEdge)
                {
                    IntVector3 newMax = new IntVector3(b.Max.X, b.Max.Y + size.Y, b.Max.Z);
                    Node YNode = new(new IntBoundingBox(new IntVector3(b.Min.X, b.Max.Y, b.Min.Z), newMax));
                    root = new Node(new IntBoundingBox(b.Min, newMax), root, YNode);
                }
                else
                {
                    IntVector3 newMax = new IntVector3(b.Max.X, b.Max.Y, b.Max.Z + size.Z);
                    Node ZNode = new(new IntBoundingBox(new IntVector3(b.Min.X, b.Min.Y, b.Max.Z), newMax));
                    root = new Node(new IntBoundingBox(b.Min, newMax), root, ZNode);
                }
            }

            root.Balance();

            count++;
        }

        /// <summary>
        /// Throws on null. Returns false when the item is not stored or its bounds no longer lead
        /// to the node holding it.
        /// </summary>
        public bool Remove(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (root.Remove(item))
            {
                count--;
                return true;
            }
            return false;
        }

        public void ForEach(Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            root.ForEachItem(action);
        }

        public void ForEachItemIntersecting(Action<T> action, IntBoundingBox intersectingBounds)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            root.ForEachItemIntersecting(action, intersectingBounds);
        }
        /// <summary>
        /// Converts a float box to the enclosing integer box by flooring Min and ceiling Max. For
        /// example, Min (0.5,-1.2,3) becomes (0,-2,3) and Max (2.1,4,4.9) becomes (3,4,5). The
        /// called overload checks action for null.
        /// </summary>
        public void ForEachItemIntersecting(Action<T> action, Microsoft.Xna.Framework.BoundingBox intersectingBounds)
        {
            ForEachItemIntersecting(action, new IntBoundingBox()
            {
                Min = GameMath.Floor(intersectingBounds.Min).ToIntVector3(),
                Max = GameMath.Ceiling(intersectingBounds.Max).ToIntVector3()
            });
        }
        public void ForEachItemIntersecting(Action<T> action, LineSegment lineSegment)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }


            // Builds the integer box enclosing both endpoints. For example, P1 (2.5,0,1) and P2
            // (-0.5,3,1) give Min (-1,0,1) and Max (3,3,1). Reported items only need bounds
            // meeting this box, so they can include items the segment itself misses.
            IntBoundingBox b = new IntBoundingBox();
            b.Min.X = (int)Math.Floor(Math.Min(lineSegment.P1.X, lineSegment.P2.X));
            b.Min.Y = (int)Math.Floor(Math.Min(lineSegment.P1.Y, lineSegment.P2.Y));
            b.Min.Z = (int)Math.Floor(Math.Min(lineSegment.P1.Z, lineSegment.P2.Z));

            b.Max.X = (int)Math.Ceiling(Math.Max(lineSegment.P1.X, lineSegment.P2.X));
            b.Max.Y = (int)Math.Ceiling(Math.Max(lineSegment.P1.Y, lineSegment.P2.Y));
            b.Max.Z = (int)Math.Ceiling(Math.Max(lineSegment.P1.Z, lineSegment.P2.Z));

            root.ForEachItemIntersecting(action, b);
        }

        #endregion Methods
    }

    internal sealed class DynamicBST<T> where T : DynamicBSTItem
    {
    }
}
