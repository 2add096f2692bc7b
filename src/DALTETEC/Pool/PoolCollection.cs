/*
 * A pool per original prefab. Request hands out a clone of an original, Free returns it to
 * its pool.
 */
using System.Collections.Generic;

namespace DALTETEC.Pool
{
    public class PoolCollection<T> where T : PoolCollectionObject_WP8<T>
    {
        private List<Pool_WP8<T>> pools = new List<Pool_WP8<T>>();
        private uint instanceCount;

        /// <summary>
        /// A clone from the original's pool, made on first use with the id 1, 2, ... in order.
        /// </summary>
        public T Request(T original)
        {
            Pool_WP8<T> pool = pools.Find(p => ReferenceEquals(p.original, original));
            if (null == pool)
            {
                pool = new Pool_WP8<T>(original, (uint)(pools.Count + 1), this);
                pools.Add(pool);
            }
            return pool.Request();
        }

        public void Free(T obj)
        {
            obj.Pool.Free(obj);
        }

        /// <summary>
        /// Told of a destroyed object; the collection keeps no list of its objects, so there is
        /// nothing to forget.
        /// </summary>
        public void OnDestroyed(T obj)
        {
        }

        internal uint NextInstanceID()
        {
            return ++instanceCount;
        }
    }
}
