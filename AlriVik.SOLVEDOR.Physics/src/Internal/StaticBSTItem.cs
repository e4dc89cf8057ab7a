/*
 * Holds one integer bounding box that is fixed at construction. There is no setter, so an item's
 * bounds cannot change once it is created.
 */
using AlriVik.SOLVEDOR.Framework;

namespace AlriVik.SOLVEDOR.Physics.Internal
{
    /// <summary>
    /// Item in bounding segment tree
    /// </summary>
    internal class StaticBSTItem
    {
        private readonly IntBoundingBox bounds;

        public IntBoundingBox Bounds
        {
            get { return bounds; }
        }

        public StaticBSTItem(IntBoundingBox bounds)
        {
            this.bounds = bounds;
        }
    }
}
