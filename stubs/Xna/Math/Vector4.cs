// Stand-in for XNA 3.1's Vector4 (Microsoft.Xna.Framework): a 4D vector with public fields X, Y, Z, W;
// Transform gives the homogeneous (x, y, z, 1) * matrix (Viewport.Unproject divides by W).
namespace Microsoft.Xna.Framework
{
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Vector4 Transform(Vector3 position, Matrix matrix)
        {
            System.Numerics.Vector4 v = System.Numerics.Vector4.Transform(position.ToNumerics(), matrix.ToNumerics());
            return new Vector4(v.X, v.Y, v.Z, v.W);
        }
    }
}
