// Stand-in for the engine's Time: game time set by the frame runner, real time from a clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        internal static int frameCount;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }
}
