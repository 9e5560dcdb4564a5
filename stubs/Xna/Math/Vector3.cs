// Stand-in for XNA 3.1's Vector3 (Microsoft.Xna.Framework): a 3D vector with public fields X, Y and Z
// (XML saves and packets); transforms are handed to System.Numerics (same row-vector convention).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Vector3, this one has no == or != operators, no Cross, Dot or Distance, and no
    /// One, Forward or Backward.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3(Vector2 value, float z)
        {
            X = value.X;
            Y = value.Y;
            Z = z;
        }

        internal System.Numerics.Vector3 ToNumerics()
        {
            return new System.Numerics.Vector3(X, Y, Z);
        }

        internal static Vector3 FromNumerics(System.Numerics.Vector3 value)
        {
            return new Vector3(value.X, value.Y, value.Z);
        }

        public static Vector3 Zero
        {
            get { return new Vector3(); }
        }

        public static Vector3 Up
        {
            get { return new Vector3(0, 1, 0); }
        }

        public static Vector3 Right
        {
            get { return new Vector3(1, 0, 0); }
        }

        public float Length()
        {
            return ToNumerics().Length();
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Vector3 Normalize(Vector3 value)
        {
            return FromNumerics(System.Numerics.Vector3.Normalize(value.ToNumerics()));
        }

        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            return FromNumerics(System.Numerics.Vector3.Transform(position.ToNumerics(), matrix.ToNumerics()));
        }

        public static Vector3 TransformNormal(Vector3 normal, Matrix matrix)
        {
            return FromNumerics(System.Numerics.Vector3.TransformNormal(normal.ToNumerics(), matrix.ToNumerics()));
        }

        public static Vector3 operator +(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
        }

        public static Vector3 operator -(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
        }

        public static Vector3 operator *(Vector3 value, float scaleFactor)
        {
            return new Vector3(value.X * scaleFactor, value.Y * scaleFactor, value.Z * scaleFactor);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3 && X == ((Vector3)obj).X && Y == ((Vector3)obj).Y && Z == ((Vector3)obj).Z;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }
    }
}
