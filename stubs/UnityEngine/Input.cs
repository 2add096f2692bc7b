// Stand-in for the engine's Input: the keys and touches the host queued, seen during one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static List<KeyCode> nextKeys = new List<KeyCode>();
        internal static List<Touch> nextTouches = new List<Touch>();
        static List<KeyCode> keys = new List<KeyCode>();
        static Touch[] now = new Touch[0];

        // A queued key was pressed and released within the frame.
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        public static int touchCount => now.Length;

        public static Touch GetTouch(int index) => now[index];

        internal static void Next()
        {
            keys = nextKeys;
            nextKeys = new List<KeyCode>();
            now = nextTouches.ToArray();
            nextTouches.Clear();
        }

        // Drops what is queued, then what is current.
        internal static void Clear()
        {
            Next();
            Next();
        }
    }
}
