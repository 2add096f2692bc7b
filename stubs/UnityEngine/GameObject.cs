// Stand-in for the engine's GameObject: a named, tagged node holding components, active or not.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object in the host's list with its components and child transforms; activation,
    /// destruction and cloning walk the subtree.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        internal bool self = true;
        readonly Transform t;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            t = new Transform { go = this };
            comps.Add(t);
            EngineHost.all.Add(this);
        }

        public Transform transform => t;
        public bool activeSelf => self;
        public bool activeInHierarchy => !dead && self && (t.p == null || t.p.go.activeInHierarchy);
        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();

        public void SetActive(bool value)
        {
            if (self == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy)
            {
                Activate(value);
            }
        }

        // Awake (first time) and OnEnable, or OnDisable, down the subtree whose state just changed.
        internal void Activate(bool on)
        {
            // As in the engine, deactivation stops and rewinds the object's animations.
            if (!on)
            {
                foreach (var a in comps.OfType<Animation>())
                {
                    a.Stop();
                }
            }
            foreach (var m in comps.OfType<MonoBehaviour>().ToArray())
            {
                if (on)
                {
                    m.Wake();
                }
                else
                {
                    m.Call("OnDisable");
                    m.StopAllCoroutines();
                }
            }
            foreach (var k in t.kids.ToArray())
            {
                if (k.go.self && k.go.activeInHierarchy == on)
                {
                    k.go.Activate(on);
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        internal Component Add(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!comps.Any(r.type.IsInstanceOfType))
                {
                    Add(r.type);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            var m = c as MonoBehaviour;
            if (m != null && activeInHierarchy)
            {
                m.Wake();
            }
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // Depth-first, this object first; inactive objects only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(l, includeInactive);
            return l.ToArray();
        }

        void Collect<T>(List<T> l, bool all)
        {
            if (all || activeInHierarchy)
            {
                l.AddRange(comps.OfType<T>());
                foreach (var k in t.kids)
                {
                    k.go.Collect(l, all);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var x = t; x != null; x = x.p)
            {
                var c = x.go.activeInHierarchy ? x.go.GetComponent<T>() : default(T);
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Deliver(comps.OfType<MonoBehaviour>().Where(m => activeInHierarchy), methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        static void Deliver(IEnumerable<MonoBehaviour> to, string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            foreach (var m in to.ToArray())
            {
                got |= !m.dead && m.Call(methodName, value);
            }
            if (!got && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// Matches the whole name only, while Unity's GameObject.Find also reads a name containing
        /// '/' as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => EngineHost.all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// Any tag string is accepted and simply matches nothing, while Unity throws when the tag
        /// is not defined in its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => EngineHost.all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        // OnDisable/OnDestroy on every component of the subtree; act: it was active in the hierarchy.
        internal void Kill(bool act)
        {
            if (dead)
            {
                return;
            }
            act &= self;
            foreach (var c in comps.ToArray())
            {
                c.Kill(act);
            }
            dead = true;
            EngineHost.all.Remove(this);
            foreach (var k in t.kids.ToArray())
            {
                k.go.Kill(act);
            }
        }

        static void CopyFields(object from, object to)
        {
            for (var ty = from.GetType(); ty != null; ty = ty.BaseType)
            {
                // Copies every instance field not marked [NonSerialized], private ones included,
                // whereas Unity's serializer copies only public fields and those marked
                // [SerializeField].
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        f.SetValue(to, Copy(f.GetValue(from)));
                    }
                }
            }
        }

        // As the engine's serializer does, a clone gets its own arrays, lists and plain
        // [Serializable] class values (the game's, not engine Objects); anything else is shared.
        static object Copy(object v)
        {
            var ty = v?.GetType();
            if (v is Array a)
            {
                var r = Array.CreateInstance(ty.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    r.SetValue(Copy(a.GetValue(i)), i);
                }
                return r;
            }
            if (v is System.Collections.IList l && ty.IsGenericType && ty.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (System.Collections.IList)Activator.CreateInstance(ty);
                foreach (var e in l)
                {
                    r.Add(Copy(e));
                }
                return r;
            }
            // Engine Objects stay shared even when they lie inside the copied subtree, whereas
            // Unity's Instantiate points such references at the copies.
            if (v == null || v is Object || !ty.IsClass || ty.Assembly == typeof(object).Assembly || !ty.IsDefined(typeof(SerializableAttribute), false))
            {
                return v;
            }
            var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ty);
            CopyFields(v, n);
            return n;
        }

        // Copies this subtree (see Copy for the fields); nothing wakes until the caller activates it.
        internal GameObject Clone(Transform parent)
        {
            var g = new GameObject(name) { tag = tag, self = false };
            g.t.localPosition = t.localPosition;
            g.t.localRotation = t.localRotation;
            g.t.localScale = t.localScale;
            if (parent != null)
            {
                g.t.p = parent;
                parent.kids.Add(g.t);
            }
            foreach (var c in comps.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                CopyFields(c, n);
                n.go = g;
                (n as Animation)?.CopyClips((Animation)c);
                g.comps.Add(n);
            }
            foreach (var k in t.kids)
            {
                k.go.Clone(g.t);
            }
            g.self = self;
            return g;
        }
    }
}
