/*
 * Loads the campaign's worlds from the "Levels" XML content asset. The static constructor of
 * WorldDefinitionManager parses each World element through WorldDefinition.FromXml, numbering
 * worlds and their levels by document order. DummyInit is empty, so calling it only forces that
 * static constructor to run.
 */
using System;
using System.Collections.Generic;
using Quasar.Global;
using System.Xml.Linq;
using Quasar.ContentPipeline;

namespace RedInvasionLP.Logic.Mode.Campaign
{
    class WorldDefinition
    {
        private List<LevelDefinition> levels = new List<LevelDefinition>();
        public List<LevelDefinition> Levels
        {
            get { return levels; }
        }
        
        private string name;
        public string Name
        {
            get { return name; }
        }
        private int requiredMedals;
        public int RequiredMedals
        {
            get { return requiredMedals; }
        }
        private int index;
        public int Index
        {
            get { return index; }
        }
        public WorldDefinition()
        {
        }

        public static WorldDefinition FromXml(XElement xe, int index)
        {
            WorldDefinition world = new WorldDefinition();
            world.index = index;
            // Medal requirement and name come from the attributes required_medals and name.
            world.requiredMedals = XDocHelper.ParseIntAttribute(xe, "required_medals");
            world.name = XDocHelper.GetAttribute(xe, "name");
            int i = 0;

            foreach (XElement element in xe.Elements("Level"))
            {
                // Level indices restart at 0 in each world, so a level is identified by world
                // index plus level index.
                LevelDefinition ld = LevelDefinition.ParseXml(element, i++);
                world.levels.Add(ld);
            }

            return world;
        }
    }

    static class WorldDefinitionManager
    {
        private static List<WorldDefinition> worldList;

        static WorldDefinitionManager()
        {
            worldList = new List<WorldDefinition>();
            LoadLevels();
        }

        public static void DummyInit()
        {
        }

        public static WorldDefinition GetWorld(int index)
        {
            // Passes the index straight to the list, so a value outside 0..count-1 throws.
            return worldList[index];
        }
        
        public static List<WorldDefinition> Worlds
        {
            // Returns the live list, so callers that change it change what GetWorld sees.
            get { return WorldDefinitionManager.worldList; }
        }

        private static void LoadLevels()
        {
            XmlSource src = Engine.ContentManager.Load<XmlSource>("Levels");
            XDocument xd = XDocument.Parse(src.XmlCode);
            int i = 0;
            foreach (XElement xe in xd.Root.Elements("World"))
            {
                WorldDefinition world = WorldDefinition.FromXml(xe, i++);
                
                if (world != null)
                {
                    worldList.Add(world);
                }
            }
        }

    }
}
