using System;
using System.Collections.Generic;

namespace Quasar.GameUtils.Logic
{
    /// <summary>
    /// A list of live entities that reuses the released ones. Entities removed while the list
    /// is being walked are removed later, when RemovePending is called.
    /// </summary>
    public class LazyPooledReusableEntityList<T> : List<T> where T : class, IReusableEntity
    {
        #region Fields

        private ICreator<T> creator;
        /// <summary>
        /// Released entities waiting for reuse; the last one released is handed out first.
        /// </summary>
        private Stack<T> pool;
        private List<T> pendingRemovals = new List<T>();

        #endregion

        public event Action<T> OnItemRemoved;

        public LazyPooledReusableEntityList(ICreator<T> creator, int capacity)
            : base(capacity)
        {
            this.creator = creator;
            pool = new Stack<T>(capacity);
        }

        /// <summary>
        /// Takes a released entity from the pool, or creates one, and adds it to the list.
        /// </summary>
        public T FetchAndAdd()
        {
            // A pooled entity comes back as it was released, so the caller sets it up again.
            T item = pool.Count > 0 ? pool.Pop() : creator.Create();
            Add(item);
            return item;
        }

        public void RemoveLater(T item)
        {
            // Duplicates are ignored, so an entity asked to be removed twice is pooled once.
            if (!pendingRemovals.Contains(item))
                pendingRemovals.Add(item);
        }

        public void RemovePending()
        {
            // Count is read on every pass, so an entity that an OnItemRemoved handler adds with
            // RemoveLater is removed in the same call.
            for (int i = 0; i < pendingRemovals.Count; i++)
            {
                RemoveNow(pendingRemovals[i]);
            }
            pendingRemovals.Clear();
        }

        public void RemoveNow(T item)
        {
            // An entity not in the list is neither released nor pooled, so it can't enter the pool
            // twice.
            if (!Remove(item))
                return;

            // Handlers see the entity before it is released.
            if (OnItemRemoved != null)
                OnItemRemoved(item);

            if (!item.Released)
                item.Release();
            pool.Push(item);
        }
    }
}
