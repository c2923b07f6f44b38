/*
 * Tracks the medals a player has earned on every campaign level and stores them as XML in that
 * player's storage container. Each world gets one WorldUnlockData, and each of its levels one
 * LevelUnlockData, built in the order of WorldDefinitionManager's worlds and levels; XML elements
 * are matched back to them by position. The constructor loads at once through StorageManager:
 * first the main file, then the backup, then zeroed data. Check records a finished level and
 * refreshes TotalMedals. Save writes the file after copying the old one to the backup, and
 * ResetData deletes both files.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Storage;
using Quasar.Global;

namespace RedInvasionLP.Logic.Mode.Campaign
{
    class CampaignUnlockData
    {
        /// <summary>
        /// Save copies this file to BACKUP_FILE before overwriting it. Loading falls back to the
        /// backup when this file is missing or fails to load.
        /// </summary>
        const string SAVE_FILE = "campaign_data.xml";
        const string BACKUP_FILE = "campaign_backup.xml";

        public const int STARTING_AI_PLAYERS = 300;

        public class WorldUnlockData
        {
            List<LevelUnlockData> levelUnlocks = new List<LevelUnlockData>();

            public int LevelCount
            {
                get { return levelUnlocks.Count; }
            }

            /// <summary>
            /// Builds one LevelUnlockData per level of the world at worldIndex, so every index from
            /// 0 to LevelCount - 1 has data in the definition's level order.
            /// </summary>
            public WorldUnlockData(int worldIndex)
            {
                WorldDefinition world = WorldDefinitionManager.GetWorld(worldIndex);
                int levelCount = world.Levels.Count;
                for (int i = 0; i < levelCount; ++i)
                {
                    levelUnlocks.Add(new LevelUnlockData(world.Levels[i]));
                }
            }

            /// <summary>
            /// Returns null instead of throwing when index is outside 0 to LevelCount - 1; the
            /// campaign-level Check relies on this to reject a bad level index.
            /// </summary>
            public LevelUnlockData GetLevelData(int index)
            {
                if (GameMath.Between(0, levelUnlocks.Count - 1, index))
                {
                    return levelUnlocks[index];
                }

                return null;
            }

            public void ClearData()
            {
                foreach (LevelUnlockData luData in levelUnlocks)
                {
                    luData.ClearData();
                }
            }

            public int UnlockedMedals
            {
                get
                {
                    int medals = 0;
                    foreach (LevelUnlockData luData in levelUnlocks)
                    {
                        medals += luData.MedalsUnlocked;

                    }
                    return medals;
                }
            }

            /// <summary>
            /// Appends one Level element per level, in level order, to the given World element.
            /// </summary>
            public void ToXml(XElement xe)
            {
                foreach (LevelUnlockData luData in levelUnlocks)
                {
                    XElement levelElem = new XElement("Level");
                    luData.ToXml(levelElem);
                    xe.Add(levelElem);
                }
            }

            /// <summary>
            /// The nth Level element fills the nth level. Elements past LevelCount are ignored, and
            /// levels with no matching element keep their current value.
            /// </summary>
            public void FromXml(XElement xe)
            {
                int index = 0;
                foreach (XElement levelElem in xe.Elements("Level"))
                {
                    if (index >= levelUnlocks.Count)
                    {
                        break;
                    }

                    levelUnlocks[index].FromXml(levelElem);
                    ++index;
                }
            }
        }

        public class LevelUnlockData
        {
            LevelDefinition levelDefinition;

            int medalsUnlocked;

            public LevelUnlockData(LevelDefinition levelDefinition)
            {
                this.levelDefinition = levelDefinition;    
            }

            /// <summary>
            /// medalsUnlocked
            /// </summary>
            public int MedalsUnlocked
            {
                get { return medalsUnlocked; }
            }

            /// <summary>
            /// One medal for finishing, plus one if the remaining lives reach LivesMedalRequirement
            /// and one if the remaining money reaches MoneyMedalRequirement, so 1 to 3. For
            /// example, with requirements of 10 lives and 500 money, finishing with 12 lives and
            /// 300 money scores 2. The score is stored, and true returned, only when it beats the
            /// previous best, so the count never drops.
            /// </summary>
            public bool Check(int lives, int money)
            {
                int medals = 1;
                if (levelDefinition.LivesMedalRequirement <= lives)
                {
                    ++medals;
                }

                if (levelDefinition.MoneyMedalRequirement <= money)
                {
                    ++medals;
                }

                if (medals > medalsUnlocked)
                {
                    medalsUnlocked = medals;
                    return true;
                }
                return false;
            }

            public void ClearData()
            {
                medalsUnlocked = 0;
            }

            public void ToXml(XElement xe)
            {
                XDocHelper.SetIntAttribute(xe, "medals", medalsUnlocked);
            }

            public void FromXml(XElement xe)
            {
                medalsUnlocked = XDocHelper.ParseIntAttribute(xe, "medals");
            }
        }

        /// <summary>
        /// Cached sum over all levels. It is refreshed by CalculateTotalMedals after a load, a
        /// reset or an improving Check, not on every read.
        /// </summary>
        int totalMedals;

        /// <summary>
        /// totalMedals
        /// </summary>
        public int TotalMedals
        {
            get { return totalMedals; }
        }

        PlayerIndex playerIndex;

        /// <summary>
        /// playerIndex
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }        

        List<WorldUnlockData> worldUnlocks = new List<WorldUnlockData>();

        /// <summary>
        /// Set while a deferred save is queued; Save ignores every request until the Save callback
        /// clears it.
        /// </summary>
        bool savePending;

        public WorldUnlockData GetWorldData(int worldIndex)
        {
            if (GameMath.Between(0, worldUnlocks.Count - 1, worldIndex))
            {
                return worldUnlocks[worldIndex];
            }

            return null;
        }

        /// <summary>
        /// Returns false when the world or level index is out of range or the result does not beat
        /// that level's best. Only an improvement triggers the recount. This method does not save;
        /// persisting the change needs a separate Save call.
        /// </summary>
        public bool Check(int worldIndex, int levelIndex, int remainingLives, int remainingMoney)
        {
            WorldUnlockData wd = GetWorldData(worldIndex);

            if (wd == null)
            {
                return false;
            }

            LevelUnlockData ld = wd.GetLevelData(levelIndex);

            if (ld == null)
            {
                return false;
            }

            if (ld.Check(remainingLives, remainingMoney))
            {
                CalculateTotalMedals();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indices 0 to LevelCount - 1 are always in range, so GetLevelData never returns null
        /// here.
        /// </summary>
        private void CalculateTotalMedals()
        {
            int medals = 0;
            foreach (WorldUnlockData wuData in worldUnlocks)
            {
                for (int i = 0; i < wuData.LevelCount; ++i)
                {
                    LevelUnlockData luData = wuData.GetLevelData(i);
                    medals += luData.MedalsUnlocked;
                }
            }
            totalMedals = medals;
        }

        /// <summary>
        /// Zeroed data for every world is created first so that loading has slots to fill. Init
        /// then runs as a container callback requested with IOType.SYNC.
        /// </summary>
        public CampaignUnlockData(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;

            int worldCount = WorldDefinitionManager.Worlds.Count;
            for (int i = 0; i < worldCount; ++i)
            {
                worldUnlocks.Add(new WorldUnlockData(i));
            }

            StorageManager.Instance.Exec(playerIndex, Init, null, 
                StorageManager.IOType.SYNC);
        }


        /// <summary>
        /// With now set, the write is requested at once through Exec. Otherwise it is posted and
        /// savePending is set, so repeated deferred saves before the write runs collapse into one.
        /// While a save is pending, even a request with now set is dropped. In trial mode nothing
        /// is saved.
        /// </summary>
        public void Save(bool now)
        {
            if (!savePending)
            {
                if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
                {
                    return;
                }

                if (now)
                {
                    StorageManager.Instance.Exec(playerIndex, Save, null, 
                        StorageManager.IOType.ASYNC);
                }
                else
                {
                    savePending = true;
                    StorageManager.Instance.Post(playerIndex, Save, null, 
                        StorageManager.IOType.ASYNC);
                }
            }
        }

        /// <summary>
        /// A null container, or a failure to load both files, ends in zeroed data, so the object is
        /// always usable.
        /// </summary>
        private void Init(StorageContainer container, object parameters)
        {
            if (container != null)
            {
                bool load = false;

                load = TryLoad(container, SAVE_FILE);

                if (!load)
                {
                    load = TryLoad(container, BACKUP_FILE);
                }

                if (!load)
                {
                    Init();
                }
            }
            else
            {
                Init();
            }
        }

        /// <summary>
        /// The old main file is first copied to the backup; a failed copy is swallowed so that the
        /// new save is still attempted. Failures while writing are swallowed too. savePending is
        /// cleared in every case so that later Save calls go through.
        /// </summary>
        private void Save(StorageContainer container, object parameters)
        {
            if (container != null)
            {
                try
                {
                    try
                    {
                        if (container.FileExists(SAVE_FILE))
                        {
                            using (Stream saveStream = container.OpenFile(SAVE_FILE, FileMode.Open))
                            {
                                using (Stream backupStream = container.OpenFile(BACKUP_FILE, FileMode.Create))
                                {
                                    // Copies in 1024-byte chunks until Read returns 0 at the end
                                    // of the stream.
                                    Byte[] bytes = new Byte[1024];
                                    int count = 0;
                                    do
                                    {
                                        count = saveStream.Read(bytes, 0, 1024);
                                        if (count > 0)
                                            backupStream.Write(bytes, 0, count);
                                    } while (count > 0);
                                    backupStream.Close();
                                }
                                saveStream.Close();
                            }
                        }
                    }
                    catch { }

                    XDocument doc = new XDocument();

                    XElement root = new XElement("Unlock");

                    XDocHelper.SetLongAttribute(root, "save_date", DateTime.Now.Ticks);

                    XElement worlds = new XElement("Worlds");

                    foreach (WorldUnlockData wud in worldUnlocks)
                    {
                        XElement world = new XElement("World");
                        wud.ToXml(world);
                        worlds.Add(world);
                    }

                    root.Add(worlds);

                    doc.Add(root);

                    // FileMode.Create truncates the old main file, which is why the backup copy
                    // above comes first.
                    using (Stream stream = container.OpenFile(SAVE_FILE, FileMode.Create))
                    {
                        doc.Save(stream);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    
                }
            }

            savePending = false;
        }

        /// <summary>
        /// Returns true once the file opens and parses as XML, even when it has no Worlds element;
        /// the medals then keep their current values. World elements map to worlds by position, and
        /// extra ones are ignored. Any exception, such as malformed XML, returns false so that Init
        /// tries the next source.
        /// </summary>
        private bool TryLoad(StorageContainer container, string fileName)
        {
            try
            {
                if (container.FileExists(fileName))
                {
                    using (Stream stream = container.OpenFile(fileName, FileMode.Open))
                    {
                        XDocument doc = XDocument.Load(stream);

                        XElement worldsElem = doc.Root.Element("Worlds");
                        if (worldsElem != null)
                        {
                            int index = 0;
                            foreach (XElement world in worldsElem.Elements("World"))
                            {
                                if (index >= worldUnlocks.Count)
                                {
                                    break;
                                }

                                worldUnlocks[index].FromXml(world);
                                ++index;
                            }
                        }

                        CalculateTotalMedals();

                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Fallback when nothing could be loaded: every level is zeroed and TotalMedals becomes 0.
        /// </summary>
        private void Init()
        {
            foreach (WorldUnlockData worldData in worldUnlocks)
            {
                worldData.ClearData();
            }
            CalculateTotalMedals();
        }

        /// <summary>
        /// Only the files are deleted. An existing CampaignUnlockData keeps its in-memory medals.
        /// </summary>
        public static void ResetData(PlayerIndex playerIndex)
        {
            StorageManager.Instance.Exec(playerIndex, ResetData, null,
                StorageManager.IOType.ASYNC);
        }

        /// <summary>
        /// Errors while deleting are swallowed, so a failed delete leaves the file in place without
        /// notice.
        /// </summary>
        private static void ResetData(StorageContainer container, object parameters)
        {
            if (container != null)
            {
                try
                {
                    if (container.FileExists(SAVE_FILE))
                    {
                        container.DeleteFile(SAVE_FILE);
                    }

                    if (container.FileExists(BACKUP_FILE))
                    {
                        container.DeleteFile(BACKUP_FILE);
                    }
                }
                catch (Exception)
                {
                    
                }
            }    
        }
    }
}
