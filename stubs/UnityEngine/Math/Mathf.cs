// Stand-in for UnityEngine.Mathf: the float helpers the app calls, on top of System.MathF.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public const float PI = MathF.PI;

        public static float Cos(float radians)
        {
            return MathF.Cos(radians);
        }

        public static float Abs(float value)
        {
            return MathF.Abs(value);
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static float Max(params float[] values)
        {
            float max = values.Length > 0 ? values[0] : 0f;
            foreach (float v in values)
            {
                max = Max(max, v);
            }
            return max;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        // Unity rounds halves to the even neighbour, as MathF.Round does by default.
        public static float Round(float value)
        {
            return MathF.Round(value);
        }

        public static int RoundToInt(float value)
        {
            return (int)MathF.Round(value);
        }

        public static int FloorToInt(float value)
        {
            return (int)MathF.Floor(value);
        }

        public static int CeilToInt(float value)
        {
            return (int)MathF.Ceiling(value);
        }

        // True when a and b differ by less than a small tolerance scaled to their size.
        public static bool Approximately(float a, float b)
        {
            float scale = MathF.Max(MathF.Abs(a), MathF.Abs(b));
            return MathF.Abs(b - a) < MathF.Max(1e-6f * scale, float.Epsilon * 8f);
        }
    }
}
