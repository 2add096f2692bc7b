// Stand-in for the engine's Mathf: float and int helpers (Lerp and InverseLerp clamp to 0..1).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float and int helpers; Clamp01 is private here, though Unity's Mathf.Clamp01 is public.
    /// </summary>
    public struct Mathf
    {
        public static int Abs(int value) => Math.Abs(value);

        public static float Abs(float f) => Math.Abs(f);

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static int Max(int a, int b) => Math.Max(a, b);

        public static float Max(float a, float b) => Math.Max(a, b);

        public static int Min(int a, int b) => Math.Min(a, b);

        public static float Floor(float f) => (float)Math.Floor(f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float InverseLerp(float a, float b, float value) => a == b ? 0f : Clamp01((value - a) / (b - a));

        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
    }
}
