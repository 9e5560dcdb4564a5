// Stand-in for XNA 3.1's Vector2 (Microsoft.Xna.Framework): a 2D vector with public fields X and Y,
// so XmlSerializer and packets see exactly those.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only these members exist; XNA's Vector2 also has addition, subtraction, Length, Lerp, One,
    /// UnitX and a "{X:.. Y:..}" ToString.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Vector2(float value)
        {
            X = value;
            Y = value;
        }

        public static Vector2 Zero
        {
            get { return new Vector2(); }
        }

        public static float Dot(Vector2 value1, Vector2 value2)
        {
            return value1.X * value2.X + value1.Y * value2.Y;
        }

        public static Vector2 Normalize(Vector2 value)
        {
            float length = (float)Math.Sqrt(Dot(value, value));
            return new Vector2(value.X / length, value.Y / length);
        }

        public static Vector2 operator -(Vector2 value)
        {
            return new Vector2(-value.X, -value.Y);
        }

        public static Vector2 operator *(Vector2 value, float scaleFactor)
        {
            return new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
        }

        public static bool operator ==(Vector2 value1, Vector2 value2)
        {
            return value1.X == value2.X && value1.Y == value2.Y;
        }

        public static bool operator !=(Vector2 value1, Vector2 value2)
        {
            return !(value1 == value2);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2 && this == (Vector2)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }
    }
}
