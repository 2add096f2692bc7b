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

        public override bool Equals(object o) => o is Object b ? this == b : o == null && dead;

        public override int GetHashCode() => base.GetHashCode();

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (obj == null)
            {
                return;
            }
            // The code destroys only GameObjects.
            var g = (GameObject)obj;
            bool act = g.activeInHierarchy;
            g.transform.p?.kids.Remove(g.transform);
            g.transform.p = null;
            g.Kill(act);
        }

        // Only additive loads exist here, so no scene ever unloads: every object already survives.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // Clones a GameObject, or a component's GameObject giving back the clone's component.
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

        static Object Clone(Object original)
        {
            var c = original as Component;
            if (c != null)
            {
                return ((GameObject)Clone(c.go)).comps[c.go.comps.IndexOf(c)];
            }
            var s = (GameObject)original;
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

        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.Live<T>().ToArray();
    }
}
