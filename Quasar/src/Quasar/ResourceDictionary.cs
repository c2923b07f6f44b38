using System;
using System.Collections.Generic;

namespace Quasar
{
    /// <summary>
    /// Resources by name, loaded on first use; what can't be loaded is a placeholder.
    /// </summary>
    public class ResourceDictionary<T>
    {
        private Dictionary<string, T> items = new Dictionary<string, T>();
        protected Func<string, T> load;

        public ResourceDictionary(Func<string, T> load)
        {
            this.load = load;
        }

        /// <summary>
        /// A name is loaded at most once. A null result is stored as well, and returned again
        /// without reloading. A null name throws.
        /// </summary>
        public T this[string name]
        {
            get
            {
                T item;
                if (!items.TryGetValue(name, out item))
                {
                    // If the loader throws, nothing is stored, so the next request for that name
                    // tries again.
                    item = load(name);
                    items[name] = item;
                }
                return item;
            }
        }
    }
}
