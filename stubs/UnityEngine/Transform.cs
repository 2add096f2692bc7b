// Stand-in for the engine's Transform: position, rotation and scale in a parent/child tree.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each transform keeps its placement relative to its parent p, and world values are worked out
    /// by walking up the tree: ToWorld applies scale, rotation and offset at each level, ToLocal
    /// undoes them, and reparenting keeps the world placement and re-runs activation when
    /// active-in-hierarchy changes.
    /// </summary>
    public class Transform : Component
    {
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent { get => p; set => SetParent(value); }

        public Vector3 position
        {
            get => p == null ? localPosition : p.ToWorld(localPosition);
            set => localPosition = p == null ? value : p.ToLocal(value);
        }

        public Quaternion rotation
        {
            get => p == null ? localRotation : p.rotation * localRotation;
            set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        internal Vector3 lossyScale => p == null ? localScale : Vector3.Scale(p.lossyScale, localScale);

        Vector3 ToWorld(Vector3 v)
        {
            v = localPosition + localRotation * Vector3.Scale(localScale, v);
            return p == null ? v : p.ToWorld(v);
        }

        Vector3 ToLocal(Vector3 v)
        {
            v = Quaternion.Inverse(localRotation) * ((p == null ? v : p.ToLocal(v)) - localPosition);
            return Div(v, localScale);
        }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        // Moves under a new parent (null: the root), keeping the world placement.
        void SetParent(Transform parent)
        {
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            p?.kids.Remove(this);
            p = parent;
            parent?.kids.Add(this);
            position = wp;
            rotation = wr;
            localScale = Div(ws, p == null ? Vector3.one : p.lossyScale);
            if (go.self && was != go.activeInHierarchy)
            {
                go.Activate(!was);
            }
        }

        // A direct child by name, or a '/'-separated path of them; inactive ones too; null if absent.
        public Transform FindChild(string name)
        {
            var t = this;
            foreach (var s in name.Split('/'))
            {
                t = t?.kids.Find(k => k.name == s);
            }
            return t;
        }
    }
}
