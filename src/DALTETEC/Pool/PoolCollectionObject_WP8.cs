/*
 * Base of a component that lives in a PoolCollection. The pool sets the ids and owners, calls
 * OnInstantiation once after creating the instance, OnRequested each time it is handed out and
 * OnFreed when it comes back.
 */
using UnityEngine;

namespace DALTETEC.Pool
{
    public abstract class PoolCollectionObject_WP8<T> : MonoBehaviour where T : PoolCollectionObject_WP8<T>
    {
        /// <summary>The pool of this object's original.</summary>
        public abstract Pool_WP8<T> Pool { get; set; }
        /// <summary>Number of this instance, unique in its collection.</summary>
        public abstract uint InstanceID { get; set; }
        /// <summary>Id of the original it was cloned from, in its collection.</summary>
        public abstract uint OriginalID { get; set; }
        public abstract PoolCollection<T> PoolCollection { get; set; }

        public abstract void OnInstantiation();
        public abstract void OnRequested();
        public abstract void OnFreed();
    }
}
