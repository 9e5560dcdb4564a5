// Stand-in for XNA 3.1's Ray (Microsoft.Xna.Framework): a picking ray; Intersects(BoundingBox) gives the
// distance along Direction to the box (0 from inside), or null when it misses.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the box test is defined; XNA's Ray also intersects planes, spheres and frustums, and
    /// has equality operators.
    /// </summary>
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }

        public float? Intersects(BoundingBox box)
        {
            float[] p = { Position.X, Position.Y, Position.Z };
            float[] d = { Direction.X, Direction.Y, Direction.Z };
            float[] min = { box.Min.X, box.Min.Y, box.Min.Z };
            float[] max = { box.Max.X, box.Max.Y, box.Max.Z };
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (p[i] < min[i] || p[i] > max[i])
                        return null;
                    continue;
                }
                float t1 = (min[i] - p[i]) / d[i];
                float t2 = (max[i] - p[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                    return null;
            }
            if (far < 0)
                return null;
            return Math.Max(near, 0f);
        }
    }
}
