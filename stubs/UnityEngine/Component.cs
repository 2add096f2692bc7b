// Stand-in for the engine's Component: a part of a GameObject, sharing its name and lookups.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Forwards name, lookups and messages to its GameObject; Kill gives a script OnDisable and
    /// OnDestroy and stops its coroutines.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public Animation animation => go.animation;

        public T GetComponent<T>() => go.GetComponent<T>();

        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            go.SendMessage(methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);

        internal void Kill(bool act)
        {
            var m = this as MonoBehaviour;
            if (m != null)
            {
                if (act)
                {
                    m.Call("OnDisable");
                }
                if (m.awake)
                {
                    m.Call("OnDestroy");
                }
                m.StopAllCoroutines();
            }
            dead = true;
        }
    }
}
