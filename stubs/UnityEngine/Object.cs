// Stand-in for the engine's Object: the base of every engine object; a destroyed one compares equal to null.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string n;
        [NonSerialized] internal bool dead;

        public virtual string name { get => n; set => n = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.dead, bn = ReferenceEquals(b, null) || b.dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object o) => o is Object b ? this == b : o == null && dead;

        public override int GetHashCode() => base.GetHashCode();

        // Destroyed at the end of the frame in which Time.time reaches now + t.
        public static void Destroy(Object obj, float t = 0f) => EngineHost.doomed.Add((obj, Time.time + t));

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (obj == null)
            {
                return;
            }
            var g = obj as GameObject;
            var c = obj as Component;
            if (g != null)
            {
                bool act = g.activeInHierarchy;
                g.transform.p?.kids.Remove(g.transform);
                g.transform.p = null;
                g.Kill(act);
            }
            else if (c != null)
            {
                c.go.comps.Remove(c);
                c.Kill(c.go.activeInHierarchy);
            }
            else
            {
                obj.dead = true;
            }
        }

        // Only additive loads exist here, so no scene ever unloads: every object already survives.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object Instantiate(Object original)
        {
            var c = original as Component;
            if (c != null)
            {
                return ((GameObject)Instantiate(c.go)).comps[c.go.comps.IndexOf(c)];
            }
            var s = original as GameObject;
            if (s == null)
            {
                return (Object)original.MemberwiseClone();
            }
            var g = s.Clone(null);
            g.name = s.name + "(Clone)";
            g.transform.localPosition = s.transform.position;
            g.transform.localRotation = s.transform.rotation;
            g.transform.localScale = s.transform.lossyScale;
            if (g.activeInHierarchy)
            {
                g.Activate(true);
            }
            return g;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T FindObjectOfType<T>() where T : Object => EngineHost.Live<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.Live<T>().ToArray();
    }
}
