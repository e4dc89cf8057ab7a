using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Framework
{
    /// <summary>
    /// An axis-aligned box on the integer grid. Boxes that only touch count as intersecting.
    /// </summary>
    public struct IntBoundingBox
    {
        public IntVector3 Min;
        public IntVector3 Max;

        public IntBoundingBox(IntVector3 min, IntVector3 max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// The smallest integer box that covers every point.
        /// </summary>
        public static IntBoundingBox CreateFromPoints(IEnumerable<Vector3> points)
        {
            BoundingBox box = BoundingBox.CreateFromPoints(points);
            return new IntBoundingBox(GameMath.Floor(box.Min).ToIntVector3(), GameMath.Ceiling(box.Max).ToIntVector3());
        }

        public bool Intersects(IntBoundingBox other)
        {
            return Min.X <= other.Max.X && other.Min.X <= Max.X &&
                Min.Y <= other.Max.Y && other.Min.Y <= Max.Y &&
                Min.Z <= other.Max.Z && other.Min.Z <= Max.Z;
        }

        public bool FullyContains(IntBoundingBox other)
        {
            return Min.X <= other.Min.X && other.Max.X <= Max.X &&
                Min.Y <= other.Min.Y && other.Max.Y <= Max.Y &&
                Min.Z <= other.Min.Z && other.Max.Z <= Max.Z;
        }

        /// <summary>
        /// Cuts the box in two halves across its longest edge; bb1 holds Min, bb2 holds Max.
        /// </summary>
        public void SplitAboutLongestEdge(out IntBoundingBox bb1, out IntBoundingBox bb2)
        {
            IntVector3 size = Max - Min;
            bb1 = this;
            bb2 = this;
            if (size.X >= size.Y && size.X >= size.Z)
            {
                bb1.Max.X = bb2.Min.X = Min.X + size.X / 2;
            }
            else if (size.Y >= size.Z)
            {
                bb1.Max.Y = bb2.Min.Y = Min.Y + size.Y / 2;
            }
            else
            {
                bb1.Max.Z = bb2.Min.Z = Min.Z + size.Z / 2;
            }
        }
    }
}
