/*
 * Reads named light presets from the "LightSettings" XML content and looks them up by name. Each
 * child of the root element becomes one LightSetting with colours, a position and a text key. The
 * static constructor of the manager loads all presets the first time any of its members is used.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quasar.ContentPipeline;
using Quasar.Global;
using Microsoft.Xna.Framework;


namespace RedInvasionLP.Logic
{
    class LightSetting
    {

        private String name;
        public String Name { get { return name; } }

        private Vector3 translation;
        public Vector3 Translation { get { return translation; } }

        private Vector3 diffuse;
        public Vector3 Diffuse { get { return diffuse; } }

        private Vector3 ambient;
        public Vector3 Ambient { get { return ambient; } }
        
        private Vector3 specular;
        public Vector3 Specular { get { return specular; } }

        private String description;
        public String Description { get { return description; } }

        public static LightSetting FromXml(XElement xe)
        {
            LightSetting ls = new LightSetting();
            ls.name = xe.GetAttribute("name");
            // Builds a text key from the upper-cased name; the name "night" gives
            // "SCENARIO_NIGHT_SETTING".
            ls.description = "SCENARIO_" + ls.name.ToUpper() + "_SETTING";
            ls.diffuse = xe.ParseColor3Attribute("diffuse");
            ls.specular = xe.ParseColor3Attribute("specular");
            ls.ambient = xe.ParseColor3Attribute("ambient");
            ls.translation = xe.ParseVector3Attribute("translation");
            return ls;
        }

    }


    static class LightSettingManager
    {
        private static Dictionary<String, LightSetting> settings;

        /// <summary>
        /// The language runs this once, before the first use of any static member, so the presets
        /// load lazily.
        /// </summary>
        static LightSettingManager() {
            settings = new Dictionary<string, LightSetting>();
            LoadLightSettings();
        }
        
        /// <summary>
        /// Empty on purpose as far as the code shows: calling it forces the static constructor, so
        /// loading happens at a chosen moment.
        /// </summary>
        public static void DummyInit() { }


        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public static LightSetting GetDefinition(String name)
        {
            LightSetting def;

            if (settings.TryGetValue(name, out def))
            {
                return def;
            }

            return null;
        }

        private static void LoadLightSettings()
        {

            XmlSource xs = Engine.ContentManager.Load<XmlSource>("LightSettings");
            XDocument xdoc = XDocument.Parse(xs.XmlCode);

            LightSetting def;


            foreach (XElement xe in xdoc.Root.Elements())
            {
                def = LightSetting.FromXml(xe);

                // A repeated name makes Dictionary.Add throw, and inside the static constructor
                // that fails the type's initialization.
                settings.Add(def.Name, def);
            }
        }

    }


}
