// Stand-in for the engine's MonoBehaviour: a script whose messages are found by name and whose coroutines the frame runner drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        [NonSerialized] internal bool awake, started;

        internal bool On => !dead && go.activeInHierarchy;

        internal void Wake()
        {
            if (!awake)
            {
                awake = true;
                Call("Awake");
            }
            if (On)
            {
                Call("OnEnable");
            }
        }

        // Calls the method of that name (no or one parameter, any access) declared nearest the
        // most-derived type; false when there is none. Its exceptions are logged, as the engine does.
        internal bool Call(string name, object arg = null)
        {
            MethodInfo m;
            var key = (GetType(), name);
            if (!methods.TryGetValue(key, out m))
            {
                for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length < 2);
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                m.Invoke(this, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        // Runs the routine up to its first yield now; the frame runner resumes it later.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(routine, this);
            EngineHost.running.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineHost.running.ToArray())
            {
                if (ReferenceEquals(c.owner, this) && c.routine == routine)
                {
                    c.End();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.running.ToArray())
            {
                if (ReferenceEquals(c.owner, this))
                {
                    c.End();
                }
            }
        }
    }
}
