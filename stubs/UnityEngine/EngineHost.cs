// Stand-in for the engine's player loop: a caller (the host program, a test) runs frames through this class.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static readonly List<Action> loads = new List<Action>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        // Game time added by each frame.
        const float FrameTime = 1f / 30f;

        // Set by Application.Quit; the host stops running frames when it sees it.
        public static bool QuitRequested { get; internal set; }

        // The builder creates the scene's objects when Application.LoadLevelAdditiveAsync(name) loads it.
        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        // The key goes down and up during the next frame.
        public static void QueueKeyUp(KeyCode key) => Input.nextKeys.Add(key);

        public static void QueueTouch(Touch touch) => Input.nextTouches.Add(touch);

        public static void Pause(bool pause) => Send("OnApplicationPause", pause);

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        // Time and input move on; pending scene loads build; Start, Update, coroutines, animations,
        // LateUpdate, end-of-frame coroutines.
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Input.Next();
            var l = loads.ToArray();
            loads.Clear();
            foreach (var a in l)
            {
                a();
            }
            var ms = Live<MonoBehaviour>();
            foreach (var m in ms.Where(m => m.On && !m.started))
            {
                m.started = true;
                m.Call("Start");
            }
            foreach (var m in ms.Where(m => m.On && m.started))
            {
                m.Call("Update");
            }
            Resume(false);
            foreach (var a in Live<Animation>())
            {
                a.Advance(FrameTime);
            }
            foreach (var m in ms.Where(m => m.On && m.started))
            {
                m.Call("LateUpdate");
            }
            Resume(true);
        }

        // Each ready coroutine resumes once: those waiting on WaitForEndOfFrame at the end of the
        // frame, the others right after Update.
        static void Resume(bool endOfFrame)
        {
            foreach (var c in running.ToArray().Where(c => !c.done && c.EndOfFrame == endOfFrame && c.Ready))
            {
                c.Step();
            }
        }

        // Clears the world: destroys every live object, drops queued input and loads, frames counted from 0.
        public static void Reset()
        {
            foreach (var g in all.Where(g => g.transform.parent == null).ToArray())
            {
                Object.DestroyImmediate(g);
            }
            running.Clear();
            loads.Clear();
            Input.Clear();
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            QuitRequested = false;
        }

        // Objects active in the hierarchy and their components, of type T.
        internal static List<T> Live<T>() => all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.Prepend<Object>(g)).OfType<T>().ToList();

        internal static void Send(string message, object arg)
        {
            foreach (var m in Live<MonoBehaviour>())
            {
                m.Call(message, arg);
            }
        }
    }
}
