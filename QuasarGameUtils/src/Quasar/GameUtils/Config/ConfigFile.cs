/*
 * Keeps a game's settings as one XML document in storage. Each ConfigItem added owns a child
 * element of the root, named by its Name, and reads and writes only that element. Save builds the
 * whole tree in memory in the order the items were added, then writes it through the storage
 * manager, replacing any old file. Load looks up each item's element by name and hands it to the
 * item. Items must be added before Load or Save, since both walk only that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Storage;

namespace Quasar.GameUtils.Config
{
    /// <summary>
    /// A part of a configuration file: its own element of the file.
    /// </summary>
    public abstract class ConfigItem
    {
        public abstract string Name { get; }

        public abstract void ToXml(XElement element);

        public abstract void FromXml(XElement element);
    }

    /// <summary>
    /// The settings of the game, kept in an XML file of the game's storage container.
    /// </summary>
    public class ConfigFile
    {
        private string fileName;
        private string rootName;
        /// <summary>
        /// Two items with the same Name are both written, but Load's lookup returns the first such
        /// element, so both items read that one.
        /// </summary>
        private List<ConfigItem> items = new List<ConfigItem>();

        public ConfigFile(string fileName, string rootName)
        {
            this.fileName = fileName;
            this.rootName = rootName;
        }

        public void AddItem(ConfigItem item)
        {
            items.Add(item);
        }

        public void Save()
        {
            XElement root = new XElement(rootName);
            foreach (ConfigItem item in items)
            {
                XElement element = new XElement(item.Name);
                item.ToXml(element);
                root.Add(element);
            }
            StorageManager.Instance.ExecGame((container, p) =>
            {
                using (Stream stream = container.OpenFile(fileName, FileMode.Create))
                {
                    new XDocument(root).Save(stream);
                }
            }, null);
        }

        /// <summary>
        /// Reads the file when there is one; what it lacks keeps its default.
        /// </summary>
        public void Load()
        {
            StorageManager.Instance.ExecGame((container, p) =>
            {
                if (!container.FileExists(fileName))
                    return;
                try
                {
                    using (Stream stream = container.OpenFile(fileName, FileMode.Open))
                    {
                        // The root's own name is not compared with rootName; only its children are
                        // looked at.
                        XElement root = XDocument.Load(stream).Root;
                        foreach (ConfigItem item in items)
                        {
                            XElement element = root.Element(item.Name);
                            if (element != null)
                                item.FromXml(element);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }, null);
        }
    }
}
