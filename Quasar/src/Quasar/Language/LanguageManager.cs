/*
 * Reads the game's texts by key on first use and keeps them for the rest of the run.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quasar.ContentPipeline;
using Quasar.Global;

namespace Quasar.Language
{
    /// <summary>
    /// The texts of the game by key, read from Content/Texts/English.xml.
    /// </summary>
    public static class LanguageManager
    {
        private static Dictionary<string, string> texts;

        public static Dictionary<string, string> Texts
        {
            get
            {
                if (texts == null)
                {
                    // The table is filled locally and stored only when complete, so a load that
                    // throws leaves texts null and the next read tries again.
                    Dictionary<string, string> loaded = new Dictionary<string, string>();
                    XDocument xd = XDocument.Parse(Engine.ContentManager.Load<XmlSource>("Texts/English").XmlCode);
                    foreach (XElement xe in xd.Root.Elements("Text"))
                    {
                        // A repeated key keeps its last text.
                        loaded[xe.GetAttribute("key")] = xe.Value;
                    }
                    texts = loaded;
                }
                return texts;
            }
        }
    }
}
