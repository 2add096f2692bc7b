/*
 * A pool per original prefab. Request hands out a clone of an original, Free returns it to
 * its pool; the collection knows which of its objects are handed out.
 */
using System.Collections.Generic;

namespace DALTETEC.Pool
{
    public class PoolCollection<T> where T : PoolCollectionObject_WP8<T>
    {
        private List<Pool_WP8<T>> pools = new List<Pool_WP8<T>>();
        private uint instanceCount;

        /// <summary>
        /// Objects handed out and not yet freed or destroyed.
        /// </summary>
        public readonly List<T> used = new List<T>();

        /// <summary>
        /// Id of the original's pool (1, 2, ... in order of first use); makes the pool on first use.
        /// </summary>
        public uint GetOriginalID(T original)
        {
            int index = pools.FindIndex(p => ReferenceEquals(p.original, original));
            if (index < 0)
            {
                index = pools.Count;
                pools.Add(new Pool_WP8<T>(original, (uint)(index + 1), this));
            }
            return (uint)(index + 1);
        }

        public T Request(T original)
        {
            return Request(GetOriginalID(original));
        }

        public T Request(uint originalID)
        {
            T obj = pools[(int)originalID - 1].Request();
            used.Add(obj);
            return obj;
        }

        public void Free(T obj)
        {
            used.RemoveAll(o => ReferenceEquals(o, obj));
            obj.Pool.Free(obj);
        }

        /// <summary>
        /// Forgets an object that was destroyed.
        /// </summary>
        public void OnDestroyed(T obj)
        {
            used.RemoveAll(o => ReferenceEquals(o, obj));
        }

        internal uint NextInstanceID()
        {
            return ++instanceCount;
        }
    }
}
