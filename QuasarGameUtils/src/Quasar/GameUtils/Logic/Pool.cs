using System.Collections.Generic;

namespace Quasar.GameUtils.Logic
{
    /// <summary>
    /// Items kept for reuse instead of being made anew.
    /// </summary>
    public static class Pool<T> where T : class, new()
    {
        /// <summary>
        /// A static generic, so there is one stack per item type, shared by the whole program.
        /// </summary>
        private static Stack<T> items = new Stack<T>();

        /// <summary>
        /// The items waiting in the pool.
        /// </summary>
        public static int Count { get { return items.Count; } }

        /// <summary>
        /// The items the pool has made.
        /// </summary>
        public static int TotalItems { get; private set; }

        public static T Fetch()
        {
            if (items.Count > 0)
                return items.Pop();
            // Counted only when made. If every item came from Fetch, TotalItems minus Count is the
            // number out.
            TotalItems++;
            return new T();
        }

        public static void Insert(T item)
        {
            items.Push(item);
        }
    }
}
