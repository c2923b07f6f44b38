namespace Quasar.Managers
{
    /// <summary>
    /// Resources of the content folder by name, loaded once. A resource that can't be loaded is replaced by the
    /// default item the manager names for it, when it names one.
    /// </summary>
    public abstract class ResourceManager<T> : ResourceDictionary<T> where T : class
    {
        protected ResourceManager(string directory)
            : base(null)
        {
            // The loader needs the directory passed in, so it is set here after the base
            // constructor has run.
            load = name => LoadOrDefault(directory, name);
        }

        private T LoadOrDefault(string directory, string name)
        {
            T item = loadItem(directory + name);
            if (item != null)
                return item;
            string defaultName = createDefaultItem(directory, name);
            // The default is fetched by name through this same manager, so it is loaded once and
            // shared. A default naming the missing item itself gives null instead of asking for
            // that item again.
            return defaultName != null && defaultName != name ? this[defaultName] : null;
        }

        /// <summary>
        /// Loads the resource at the path, or returns null.
        /// </summary>
        protected abstract T loadItem(string path);

        /// <summary>
        /// The name of the item that stands for a missing one, or null.
        /// </summary>
        protected abstract string createDefaultItem(string directory, string name);
    }
}
