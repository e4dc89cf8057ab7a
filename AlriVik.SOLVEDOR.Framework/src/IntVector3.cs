/*
 * Integer grid point with component arithmetic, value equality and conversion to and from XNA's
 * Vector3. Converting from a Vector3 uses Math.Round, which rounds halves to even, so 2.5 becomes
 * 2 and 3.5 becomes 4. Clamp changes the struct itself, so calling it on a temporary copy leaves
 * the original unchanged.
 */
using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Framework
{
    /// <summary>
    /// A point on the integer grid. The fields are public and settable so that level files can
    /// serialise them.
    /// </summary>
    public struct IntVector3 : IEquatable<IntVector3>
    {
        public int X;
        public int Y;
        public int Z;

        public static readonly IntVector3 Zero = new IntVector3(0);
        public static readonly IntVector3 One = new IntVector3(1);

        public IntVector3(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public IntVector3(int value)
            : this(value, value, value)
        {
        }

        /// <summary>
        /// Rounds each component to the nearest integer, so a position snaps to the grid.
        /// </summary>
        public IntVector3(Vector3 vector)
            : this((int)Math.Round(vector.X), (int)Math.Round(vector.Y), (int)Math.Round(vector.Z))
        {
        }

        public Vector3 ToVector3()
        {
            return new Vector3(X, Y, Z);
        }

        /// <summary>
        /// Every component is bounded by the same range; with min 0 and max 10, (-3, 5, 12) becomes
        /// (0, 5, 10).
        /// </summary>
        public void Clamp(int min, int max)
        {
            X = Math.Clamp(X, min, max);
            Y = Math.Clamp(Y, min, max);
            Z = Math.Clamp(Z, min, max);
        }

        public static IntVector3 operator +(IntVector3 a, IntVector3 b)
        {
            return new IntVector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static IntVector3 operator -(IntVector3 a, IntVector3 b)
        {
            return new IntVector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static bool operator ==(IntVector3 a, IntVector3 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(IntVector3 a, IntVector3 b)
        {
            return !a.Equals(b);
        }

        public bool Equals(IntVector3 other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        /// <summary>
        /// Null and boxed values of any other type compare unequal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return obj is IntVector3 && Equals((IntVector3)obj);
        }

        /// <summary>
        /// Hashes the same three fields that Equals compares, so equal points fall into the same
        /// hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }

        public override string ToString()
        {
            return "{X:" + X + " Y:" + Y + " Z:" + Z + "}";
        }
    }
}
