using System.Collections.Generic;

namespace Quasar.GUI
{
    /// <summary>
    /// The templates by name.
    /// </summary>
    public class TemplateManager
    {
        private static TemplateManager templates = new TemplateManager();
        private Dictionary<string, Template> items = new Dictionary<string, Template>();
        /// <summary>
        /// Returned for a null name; it stays the first template added even if its name is later
        /// given another template.
        /// </summary>
        private Template first;

        public static TemplateManager Templates { get { return templates; } }

        public void AddTemplate(string name, Template template)
        {
            // Adding under an existing name replaces that template rather than throwing.
            items[name] = template;
            if (first == null)
                first = template;
        }

        /// <summary>
        /// The template of the name; the first one added for no name.
        /// </summary>
        public Template this[string name] { get { return name != null ? items[name] : first; } }
    }
}
