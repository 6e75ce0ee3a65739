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

        public static float Sin(float radians)
        {
            return MathF.Sin(radians);
        }

        public static float Tan(float radians)
        {
            return MathF.Tan(radians);
        }

        public static float Acos(float value)
        {
            return MathF.Acos(value);
        }

        public static float Pow(float value, float power)
        {
            return MathF.Pow(value, power);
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

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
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

        // The shortest difference between two angles in degrees, in [-180, 180].
        public static float DeltaAngle(float current, float target)
        {
            float delta = (target - current) % 360f;
            if (delta < 0f)
            {
                delta += 360f;
            }
            return delta > 180f ? delta - 360f : delta;
        }

        // Game Programming Gems 4, 1.10: a critically damped spring toward target, at most maxSpeed.
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * deltaTime;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float originalTo = target;
            float maxChange = maxSpeed * smoothTime;
            float change = Clamp(current - target, -maxChange, maxChange);
            target = current - change;
            float temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (originalTo - current > 0f == output > originalTo)
            {
                output = originalTo;
                currentVelocity = (output - originalTo) / deltaTime;
            }
            return output;
        }

        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);
        }

        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            target = current + DeltaAngle(current, target);
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
        }

        // Smooth gradient noise in [0, 1] over the plane (Perlin's improved noise in 2D).
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)MathF.Floor(x), yi = (int)MathF.Floor(y);
            float xf = x - xi, yf = y - yi;
            float u = Fade(xf), v = Fade(yf);
            float a = Lerp(Grad(xi, yi, xf, yf), Grad(xi + 1, yi, xf - 1f, yf), u);
            float b = Lerp(Grad(xi, yi + 1, xf, yf - 1f), Grad(xi + 1, yi + 1, xf - 1f, yf - 1f), u);
            // Clamped to [0, 1] here, while Unity's PerlinNoise can return values slightly below 0
            // or slightly above 1.
            return Clamp01(0.5f + 0.5f * Lerp(a, b, v));
        }

        static float Fade(float t)
        {
            return t * t * t * (t * (t * 6f - 15f) + 10f);
        }

        static float Grad(int xi, int yi, float dx, float dy)
        {
            uint h = (uint)(xi * 73856093 ^ yi * 19349663);
            h = (h ^ (h >> 13)) * 0x5bd1e995u;
            switch ((h >> 7) & 3u)
            {
                case 0: return dx + dy;
                case 1: return -dx + dy;
                case 2: return dx - dy;
                default: return -dx - dy;
            }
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
