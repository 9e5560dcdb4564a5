// Stand-in for XNA 3.1's MathHelper (Microsoft.Xna.Framework): angle conversions through Math.PI (so 180
// degrees round-trips exactly), a clamped SmoothStep and Catmull-Rom interpolation.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only these four methods are defined; XNA's MathHelper also has Clamp, Lerp, Pi and other
    /// members.
    /// </summary>
    public static class MathHelper
    {
        public static float ToRadians(float degrees)
        {
            return (float)(degrees * Math.PI / 180.0);
        }

        public static float ToDegrees(float radians)
        {
            return (float)(radians * 180.0 / Math.PI);
        }

        public static float SmoothStep(float value1, float value2, float amount)
        {
            float t = Math.Clamp(amount, 0f, 1f);
            return value1 + (value2 - value1) * (t * t * (3f - 2f * t));
        }

        public static float CatmullRom(float value1, float value2, float value3, float value4, float amount)
        {
            double t = amount;
            return (float)(0.5 * (2.0 * value2 + (value3 - value1) * t
                + (2.0 * value1 - 5.0 * value2 + 4.0 * value3 - value4) * t * t
                + (3.0 * value2 - value1 - 3.0 * value3 + value4) * t * t * t));
        }
    }
}
