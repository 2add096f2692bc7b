// Stand-in for the engine's Time: the frame time set by the frame runner, real time from a clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get; internal set; }
        internal static int frameCount;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }
}
