/*
 * Reads one level's settings from an XML element into an object exposed through read-only
 * properties. Map and lighting are looked up by name in their managers, and numeric limits and
 * flags come from attributes and parameters. The turret whitelist, scripted waves and care
 * packages are built from child elements. Instances are only created through ParseXml, which also
 * records the level's index.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Quasar.Global;
using Quasar.Language;
using RedInvasionLP.Logic.Mode.Campaign;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Logic
{
    class LevelDefinition
    {
        #region Attributes

        /// <summary>
        /// Stays -1 unless ParseXml sets it.
        /// </summary>
        private int index = -1;

        private MapDefinition map;
        private int requiredMedals;
        private int initialLives;
        private int initialMoney;
        private int livesMedalRequirement; // The minimum number of lives with which to pass
        private int moneyMedalRequirement; // The minimum amount of money with which to pass

        private string briefing;

        private Dictionary<Turret.TurretTypes, bool> allowedTurrets = new Dictionary<Turret.TurretTypes, bool>();

        private bool randomWaves;

        private List<WaveDefinition> waves = new List<WaveDefinition>();

        private List<CarePackageDefinition> carePackages = new List<CarePackageDefinition>();

        /// <summary>
        /// Set while parsing if any scripted wave is stealth; stays false for random-wave levels.
        /// </summary>
        private bool hasStealthEnemies;

        private LightSetting lightSetting;

        #endregion

        #region Properties

        public int Index { get { return index; } }

        public MapDefinition Map { get { return map; } }

        public int RequiredMedals { get { return requiredMedals; } }

        public int InitialLives { get { return initialLives; } }

        public int InitialMoney { get { return initialMoney; } }

        public int LivesMedalRequirement { get { return livesMedalRequirement; } }

        public int MoneyMedalRequirement { get { return moneyMedalRequirement; } }

        public string BriefingText { get { return briefing; } }

        public bool IsTurretAvailable(Turret.TurretTypes type)
        {
            return allowedTurrets[type];
        }

        public bool RandomWaves { get { return randomWaves; } }

        public List<WaveDefinition> Waves { get { return waves; } }

        public List<CarePackageDefinition> CarePackages { get { return carePackages; } }

        public bool HasStealthEnemies { get { return hasStealthEnemies; } }

        public LightSetting LightSetting { get { return lightSetting; } }

        #endregion

        private LevelDefinition()
        {
            // Marks every type from 0 to Count-1 as disallowed, so IsTurretAvailable finds a key
            // for each; ParseXml then enables the allowed ones.
            for (int a = 0; a < (int)Turret.TurretTypes.Count; a++)
                allowedTurrets[(Turret.TurretTypes)a] = false;
        }

        public static LevelDefinition ParseXml(XElement xe, int index)
        {
            LevelDefinition ld = new LevelDefinition();
            ld.index = index;
            ld.map = MapDefinitionManager.GetDefinition(xe.GetAttribute("map"));
            ld.requiredMedals = xe.ParseIntAttribute("required_medals");
            ld.initialLives = xe.ParseIntAttribute("lives");
            ld.initialMoney = xe.ParseIntAttribute("money");
            // Unlike lives and money above, the medal thresholds come from parameters rather than
            // attributes.
            ld.livesMedalRequirement = xe.ParseIntParameter("LivesMedalRequirement");
            ld.moneyMedalRequirement = xe.ParseIntParameter("MoneyMedalRequirement");
            ld.randomWaves = xe.ParseBoolAttribute("random_waves", false);
            ld.lightSetting = LightSettingManager.GetDefinition(xe.GetAttribute("setting"));

            XElement briefingEle = xe.Element("Briefing");
            // The briefing is optional; without it, BriefingText stays null, and otherwise the
            // translated text is stored.
            if (briefingEle != null)
                ld.briefing = briefingEle.GetAttribute("value").Translate();

            // A missing parameter counts as All. Otherwise it is a comma list, for example "A,,B"
            // splits into A and B with empty entries dropped, and only those types are enabled;
            // listing a type twice just sets it again.
            string allTurretStr = xe.GetParameter("AllowedTurrets", "All");
            if (allTurretStr == "All")
            {
                for (int a = 0; a < (int)Turret.TurretTypes.Count; a++)
                    ld.allowedTurrets[(Turret.TurretTypes)a] = true;
            }
            else
            {
                string[] allTurrets = allTurretStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string turretStr in allTurrets)
                {
                    Turret.TurretTypes type = Turret.ParseTurretType(turretStr);
                    ld.allowedTurrets[type] = true;
                }
            }

            // Random-wave levels skip both scripted waves and care packages, leaving those lists
            // empty.
            if (!ld.randomWaves)
            {
                XElement allWaves = xe.Element("Waves");
                foreach (XElement waveEle in allWaves.Elements())
                {
                    WaveDefinition wd = WaveDefinition.FromXml(waveEle);
                    if (wd.IsStealth)
                        ld.hasStealthEnemies = true;
                    ld.waves.Add(wd);
                }

                // Care packages are optional; the element may be absent.
                XElement allPackages = xe.Element("CarePackages");
                if (allPackages != null)
                {
                    foreach (XElement packageEle in allPackages.Elements())
                    {
                        CarePackageDefinition cpd = CarePackageDefinition.FromXml(packageEle);
                        ld.carePackages.Add(cpd);
                    }
                }
            }

            return ld;
        }
    }
}
