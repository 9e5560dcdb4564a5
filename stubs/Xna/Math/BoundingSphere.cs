// Stand-in for XNA 3.1's BoundingSphere (Microsoft.Xna.Framework): only the fields Center and Radius;
// Intersects(Ray) gives the distance along the ray to the sphere (0 from inside), or null when it misses.
using System;

namespace Microsoft.Xna.Framework
{
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        public float? Intersects(Ray ray)
        {
            System.Numerics.Vector3 m = ray.Position.ToNumerics() - Center.ToNumerics();
            System.Numerics.Vector3 d = ray.Direction.ToNumerics();
            float c = m.LengthSquared() - Radius * Radius;
            if (c <= 0)
                return 0f;
            float a = d.LengthSquared();
            float b = System.Numerics.Vector3.Dot(m, d);
            float discriminant = b * b - a * c;
            if (a == 0 || discriminant < 0)
                return null;
            float t = (-b - (float)Math.Sqrt(discriminant)) / a;
            if (t < 0)
                return null;
            return t;
        }
    }
}
