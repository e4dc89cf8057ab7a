using System;
using Microsoft.Xna.Framework;

namespace AlriVik.SOLVEDOR.Framework
{
    public static class GameMath
    {
        public static Vector3 Round(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.X), (float)Math.Round(v.Y), (float)Math.Round(v.Z));
        }

        public static Vector3 Floor(Vector3 v)
        {
            return new Vector3((float)Math.Floor(v.X), (float)Math.Floor(v.Y), (float)Math.Floor(v.Z));
        }

        public static Vector3 Ceiling(Vector3 v)
        {
            return new Vector3((float)Math.Ceiling(v.X), (float)Math.Ceiling(v.Y), (float)Math.Ceiling(v.Z));
        }

        public static IntVector3 ToIntVector3(this Vector3 v)
        {
            return new IntVector3(v);
        }

        public static Vector3 ToVector3(IntVector3 v)
        {
            return v.ToVector3();
        }

        /// <summary>
        /// True when every component differs by at most the tolerance.
        /// </summary>
        public static bool Equals(Vector3 a, Vector3 b, float tolerance)
        {
            return Math.Abs(a.X - b.X) <= tolerance && Math.Abs(a.Y - b.Y) <= tolerance && Math.Abs(a.Z - b.Z) <= tolerance;
        }

        public static float Sqr(float value)
        {
            return value * value;
        }

        /// <summary>
        /// Turns the vector by the angle in radians, counter-clockwise.
        /// </summary>
        public static Vector2 Rotate(Vector2 v, float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            return new Vector2(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos);
        }

        /// <summary>
        /// The angle between the two vectors, from 0 to pi.
        /// </summary>
        public static float AngleBetween(Vector3 a, Vector3 b)
        {
            float lengths = a.Length() * b.Length();
            if (lengths == 0)
                return 0;
            return (float)Math.Acos(MathHelper.Clamp(Vector3.Dot(a, b) / lengths, -1, 1));
        }

        /// <summary>
        /// The angle from a to b, from 0 to 2 pi: past pi when b leans away from the reference.
        /// </summary>
        public static float AngleBetweenComplete(Vector3 a, Vector3 b, Vector3 reference)
        {
            float angle = AngleBetween(a, b);
            return Vector3.Dot(b, reference) < 0 ? MathHelper.TwoPi - angle : angle;
        }

        /// <summary>
        /// How far the point is from the plane, whichever side it is on.
        /// </summary>
        public static float DistanceBetween(Plane plane, Vector3 point)
        {
            Plane normalized = Plane.Normalize(plane);
            return Math.Abs(normalized.DotCoordinate(point));
        }

        /// <summary>
        /// The shortest rotation that turns the direction from into the direction to.
        /// </summary>
        public static Quaternion GetRotationBetweenVectors(Vector3 from, Vector3 to)
        {
            from = Vector3.Normalize(from);
            to = Vector3.Normalize(to);
            float dot = MathHelper.Clamp(Vector3.Dot(from, to), -1, 1);
            if (dot > 0.99999f)
                return Quaternion.Identity;
            Vector3 axis = Vector3.Cross(from, to);
            if (axis.LengthSquared() < 1e-8f)
            {
                // Opposite directions: any axis at right angles to from will do.
                axis = Vector3.Cross(from, Vector3.Right);
                if (axis.LengthSquared() < 1e-8f)
                    axis = Vector3.Cross(from, Vector3.Up);
            }
            return Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis), (float)Math.Acos(dot));
        }

        /// <summary>
        /// Rounds the rotation part of the matrix to whole numbers, so a rotation that is nearly
        /// a multiple of 90 degrees becomes exact. The translation is kept.
        /// </summary>
        public static Matrix SnapRotationMatrix(Matrix m)
        {
            m.M11 = (float)Math.Round(m.M11); m.M12 = (float)Math.Round(m.M12); m.M13 = (float)Math.Round(m.M13);
            m.M21 = (float)Math.Round(m.M21); m.M22 = (float)Math.Round(m.M22); m.M23 = (float)Math.Round(m.M23);
            m.M31 = (float)Math.Round(m.M31); m.M32 = (float)Math.Round(m.M32); m.M33 = (float)Math.Round(m.M33);
            return m;
        }

        public static Quaternion SnapQuaternion(Quaternion q)
        {
            return Quaternion.CreateFromRotationMatrix(SnapRotationMatrix(Matrix.CreateFromQuaternion(q)));
        }

        /// <summary>
        /// True when inner lies wholly inside outer and has some area.
        /// </summary>
        public static bool RectangleIn(Rectangle inner, Rectangle outer)
        {
            return inner.Width > 0 && inner.Height > 0 && outer.Contains(inner);
        }

        public static Vector2 NextUnitVector2(this Random random)
        {
            return Rotate(Vector2.UnitX, (float)(random.NextDouble() * MathHelper.TwoPi));
        }

        public static Vector3 NextUnitVector3(this Random random)
        {
            float z = (float)(random.NextDouble() * 2 - 1);
            Vector2 ring = NextUnitVector2(random) * (float)Math.Sqrt(1 - z * z);
            return new Vector3(ring.X, ring.Y, z);
        }

        /// <summary>
        /// A random yaw, pitch and roll in radians, each from 0 to 2 pi.
        /// </summary>
        public static Vector3 NextYawPitchRoll(this Random random)
        {
            return new Vector3((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble()) * MathHelper.TwoPi;
        }
    }
}
