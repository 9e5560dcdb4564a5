// Stand-in for XNA 3.1's Color (Microsoft.Xna.Framework.Graphics): 8-bit RGBA packed as 0xAARRGGBB in
// PackedValue (the layout of 3.1's saved .fsh/.tmb files and network payloads).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// There is no ToString override, so a Color prints as its type name, unlike XNA's "{R:.. G:..
    /// B:.. A:..}". Only a few of XNA's named colours are defined.
    /// </summary>
    public struct Color
    {
        private uint packedValue;

        // 0-255 components; int rather than byte so int literals and (byte) casts bind here, not to floats.
        public Color(int r, int g, int b, int a)
        {
            packedValue = (uint)((byte)a << 24 | (byte)r << 16 | (byte)g << 8 | (byte)b);
        }

        public Color(int r, int g, int b)
            : this(r, g, b, 255)
        {
        }

        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        public Color(Vector3 vector)
            : this(vector.X, vector.Y, vector.Z, 1f)
        {
        }

        public Color(Vector4 vector)
            : this(vector.X, vector.Y, vector.Z, vector.W)
        {
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
        }

        public uint PackedValue
        {
            get { return packedValue; }
            set { packedValue = value; }
        }

        /// <summary>
        /// This is read-only here, while XNA's Color.A also has a setter.
        /// </summary>
        public byte A
        {
            get { return (byte)(packedValue >> 24); }
        }

        public byte R
        {
            get { return (byte)(packedValue >> 16); }
            set { packedValue = packedValue & 0xFF00FFFF | (uint)value << 16; }
        }

        public byte G
        {
            get { return (byte)(packedValue >> 8); }
            set { packedValue = packedValue & 0xFFFF00FF | (uint)value << 8; }
        }

        public byte B
        {
            get { return (byte)packedValue; }
            set { packedValue = packedValue & 0xFFFFFF00 | value; }
        }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        }

        public static Color White
        {
            get { return new Color(255, 255, 255); }
        }

        public static Color Black
        {
            get { return new Color(0, 0, 0); }
        }

        public static Color Red
        {
            get { return new Color(255, 0, 0); }
        }

        public static Color Green
        {
            get { return new Color(0, 128, 0); }
        }

        public static Color Yellow
        {
            get { return new Color(255, 255, 0); }
        }

        public static Color Gray
        {
            get { return new Color(128, 128, 128); }
        }

        public static Color Magenta
        {
            get { return new Color(255, 0, 255); }
        }

        public static Color TransparentBlack
        {
            get { return new Color(0, 0, 0, 0); }
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.packedValue == b.packedValue;
        }

        public static bool operator !=(Color a, Color b)
        {
            return a.packedValue != b.packedValue;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && this == (Color)obj;
        }

        public override int GetHashCode()
        {
            return packedValue.GetHashCode();
        }
    }
}
