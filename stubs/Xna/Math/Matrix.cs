// Stand-in for XNA 3.1's Matrix (Microsoft.Xna.Framework): a 4x4 row-vector, right-handed matrix with
// public fields M11..M44; the arithmetic is System.Numerics.Matrix4x4's (same layout and conventions).
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the members the program uses are defined; XNA's Matrix also has ==, Equals, properties
    /// such as Translation and Forward, and many more factory methods.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        internal System.Numerics.Matrix4x4 ToNumerics()
        {
            return Unsafe.As<Matrix, System.Numerics.Matrix4x4>(ref this);
        }

        private static Matrix From(System.Numerics.Matrix4x4 value)
        {
            return Unsafe.As<System.Numerics.Matrix4x4, Matrix>(ref value);
        }

        public static Matrix Identity
        {
            get { return From(System.Numerics.Matrix4x4.Identity); }
        }

        public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane)
        {
            return From(System.Numerics.Matrix4x4.CreateOrthographic(width, height, zNearPlane, zFarPlane));
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return From(System.Numerics.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUpVector.ToNumerics()));
        }

        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return From(System.Numerics.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        }

        public static Matrix CreateScale(float scale)
        {
            return From(System.Numerics.Matrix4x4.CreateScale(scale));
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return From(System.Numerics.Matrix4x4.CreateTranslation(position.ToNumerics()));
        }

        public static Matrix Invert(Matrix matrix)
        {
            System.Numerics.Matrix4x4 result;
            System.Numerics.Matrix4x4.Invert(matrix.ToNumerics(), out result);
            return From(result);
        }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2)
        {
            return From(matrix1.ToNumerics() * matrix2.ToNumerics());
        }
    }
}
