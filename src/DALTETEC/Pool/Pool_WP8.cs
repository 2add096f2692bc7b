/*
 * The pool of one original: hands out a free clone, or a new one made with
 * Object.Instantiate when none is free, and keeps freed clones deactivated for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DALTETEC.Pool
{
    public class Pool_WP8<T> where T : PoolCollectionObject_WP8<T>
    {
        public readonly T original;
        public readonly uint originalID;
        private PoolCollection<T> collection;
        private List<T> free = new List<T>();

        public Pool_WP8(T original, uint originalID, PoolCollection<T> collection)
        {
            this.original = original;
            this.originalID = originalID;
            this.collection = collection;
        }

        /// <summary>
        /// A new clone copies the original's fields, then gets its ids and owners and
        /// OnInstantiation; every handed-out object is activated and gets OnRequested.
        /// </summary>
        public T Request()
        {
            T obj;
            if (free.Count > 0)
            {
                obj = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            else
            {
                obj = Object.Instantiate(original);
                obj.InstanceID = collection.NextInstanceID();
                obj.OriginalID = originalID;
                obj.Pool = this;
                obj.PoolCollection = collection;
                obj.OnInstantiation();
            }
            obj.gameObject.SetActive(true);
            obj.OnRequested();
            return obj;
        }

        public void Free(T obj)
        {
            obj.gameObject.SetActive(false);
            free.Add(obj);
            obj.OnFreed();
        }

        /// <summary>
        /// Forgets an object that was destroyed.
        /// </summary>
        public void OnDestroyed(T obj)
        {
            free.RemoveAll(o => ReferenceEquals(o, obj));
        }
    }
}
