// Stand-in for UnityEngine's Mathf: the float helpers the scripts call.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }


        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }


        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Sign(target - current) * maxDelta;
        }

        // Unity's Sign gives 1 for zero.
        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }
    }
}
