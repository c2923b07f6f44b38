/*
 * Models one placed turret on a grid cell. Init resets all per-use state and loads the attributes
 * for its type and upgrade level from GameGlobals. Update runs once per tick and does one of four
 * things by type: Energy stores resources over time, Radar uncovers stealth enemies in range,
 * Amplifier does nothing, and every other type runs a firing loop that picks the compatible enemy
 * nearest the base and reports each shot to the stage. Kills and a timed trickle add xp, which
 * raises the level. Each level above upgradeLevel + 1 unlocks one upgrade, bought with
 * ApplyUpgrade or granted by ApplyFreeUpgrade. All turrets share one static enemy list, so its
 * contents only mean something during a single call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Language;
using System;

namespace RedInvasionLP.Logic.Stage
{
    /// <summary>
    /// The constructor only stores the stage. A turret becomes usable through Init(cell, type,
    /// isFixed), which ends by calling the base Init that clears the released flag.
    /// </summary>
    class Turret : ReusableEntity
    {
        public enum TurretTypes
        {
            Energy,
            /// <summary>
            /// Stock is an alias of Energy, so both have value 0 and IsSolarPlant is true for
            /// either.
            /// </summary>
            Stock = Energy,
            Standard,
            Bazooka,
            AntiAir,
            Flak,
            Cannon,
            Artillery,
            Gatling,
            Freeze,
            Radar,
            Amplifier,

            /// <summary>
            /// Count is not a turret type. With Stock sharing 0, it equals 11, the number of
            /// distinct values before it.
            /// </summary>
            Count
        }

        public enum TurretUpgradeLevel
        {
            /// <summary>
            /// Upgrade levels run from 0 to 5. CanApplyUpgrades compares them as ints against level
            /// - 1.
            /// </summary>
            Stock = 0,
            Level1,
            Level2,
            Level3,
            Level4,
            Level5
        }

        public enum ProjectileTypes
        {
            InstantHit,
            Missile,
            Ballistic,
        }

        /// <summary>
        /// RecalculateAttributes replaces the whole struct from GameGlobals.GetTurretAttributes,
        /// and the properties below only read it.
        /// </summary>
        public struct TurretAttributes
        {
            public float Range;
            public int ShotInterval;
            public float SplashRange;
            public float ArmoredDamage;
            public float FlyingDamage;
            public float LightDamage;
            public float BulletSpeed;
            public int Damage;
            public ProjectileTypes ProjectileType;
        }

        TurretAttributes attributes = new TurretAttributes();


        public ProjectileTypes ProjectileType
        {
            get { return attributes.ProjectileType; }
        }
        public int ShotInterval
        {
            get { return attributes.ShotInterval; }
        }
        public int Damage
        {
            get { return attributes.Damage; }
        }
        public float BulletSpeed
        {
            get { return attributes.BulletSpeed; }
        }
        public float SplashRange
        {
            get { return attributes.SplashRange; }
        }
        public float Range
        {
            get { return attributes.Range; }
        }
        public float ArmoredDamage
        {
            get { return attributes.ArmoredDamage; }
        }
        public float LightDamage
        {
            get { return attributes.LightDamage; }
        }
        public float FlyingDamage
        {
            get { return attributes.FlyingDamage; }
        }

        public TurretUpgradeLevel UpgradeLevel
        {
            get { return upgradeLevel; }
        }

        public TurretTypes TurretType
        {
            get { return turretType; }
        }

        public bool IsSolarPlant
        {
            get { return turretType == TurretTypes.Energy; }
        }

        public int AvailableResources
        {
            get { return availableResources; }
        }

        public int GatherableResources
        {
            // Integer division rounds down to a whole number of gather units. For example, with a
            // gather amount of 10 and 27 available, this gives (27 / 10) * 10 = 20.
            get { return (availableResources / GameGlobals.SolarPlantGatherAmount) * GameGlobals.SolarPlantGatherAmount; }
        }

        public bool IsFilled
        {
            // The exact equality holds because both Update and ReceiveResources clamp
            // availableResources to SolarPlantMaxResources.
            get { return availableResources == GameGlobals.SolarPlantMaxResources; }
        }

        public bool CanBeSold
        {
            get { return !isFixed; }
        }

        public int AmplifierCount
        {
            get { return amplifierCount; }
        }

        /// <summary>
        /// Experience level starts at 1 and is separate from upgradeLevel. It only sets how many
        /// upgrades may be applied.
        /// </summary>
        int level = 1;
        TurretUpgradeLevel upgradeLevel;
        TurretTypes turretType;
        /// <summary>
        /// This and lastXPGain are stage.Timer.TotalTime stamps, compared with TimeSince against
        /// GameGlobals intervals.
        /// </summary>
        long lastResourceTime;
        int availableResources;
        bool isFixed;
        long lastXPGain;
        int amplifierCount;

        public Turret(Stage stage)
            : base(stage)
        {

        }

        public Stage Stage
        {
            get { return stage; }
        }

        Int2 cellPosition;
        /// <summary>
        /// A firing countdown in stage.Timer units. Update subtracts the frame interval and fires
        /// while it is below zero, so leftover time carries into the next shot.
        /// </summary>
        long shootRefreshTime;

        public Int2 Cell
        {
            get
            {
                return cellPosition;
            }
        }

        /// <summary>
        /// Resets every per-use field, so a released turret can be reused for a new cell and type.
        /// </summary>
        public void Init(Int2 cell, TurretTypes turretType, bool isFixed)
        {
            this.turretType = turretType;

            upgradeLevel = TurretUpgradeLevel.Stock;
            amplifierCount = 0;
            cellPosition = cell;
            // The world position is the cell coordinate scaled by CellSize.
            position = cellPosition * GameGlobals.CellSize;
            xp = 0;
            level = 1;

            upgradeLevel = TurretUpgradeLevel.Stock;

            availableResources = 0;
            // Both timers start now, so the first resource tick and the first timed xp gain come
            // one full interval after placement.
            lastXPGain = lastResourceTime = stage.Timer.TotalTime;

            this.isFixed = isFixed;

            // Attributes for the stock level are loaded before the turret is marked live by the
            // base Init.
            RecalculateAttributes();
            Init();
        }

        // Can we do more upgrades?
        public bool CanApplyUpgrades
        {
            // For example, at level 3 with Level1 applied, 1 < 2, so one more upgrade is allowed.
            // At level 1 with Stock, 0 < 0 is false, so none is.
            get { return (int)upgradeLevel < level - 1; }
        }

        public bool ApplyUpgrade()
        {
            if (CanApplyUpgrades)
            {
                // The price is looked up for the current level, before the increment below.
                int price = GameGlobals.UpgradePrice(turretType, upgradeLevel);

                // If the player cannot pay, nothing changes and false is returned.
                if (stage.Player.Money >= price)
                {
                    stage.Player.DecMoney(price);
                    // OnUpgrade runs after the increment but before RecalculateAttributes, so its
                    // handlers see the new upgradeLevel with the old attribute values. The stage
                    // is told after the recalculation.
                    upgradeLevel++;
                    if (OnUpgrade != null)
                        OnUpgrade(this);

                    RecalculateAttributes();

                    stage.TurretUpgraded(this);
                    return true;
                }
            }

            return false;
        }

        public void IncAmplifiers()
        {
            amplifierCount++;
        }

        public void DecAmplifiers()
        {
            // Clamped so that extra decrements leave the count at 0 instead of going negative.
            amplifierCount = System.Math.Max(0, amplifierCount - 1);
        }

        /// <summary>
        /// Costs no money. If an upgrade slot is open, it is used. Otherwise, below max level, the
        /// turret is given exactly enough xp for one level, which opens a slot, and that slot is
        /// used. Unlike ApplyUpgrade, this path does not call stage.TurretUpgraded.
        /// </summary>
        public bool ApplyFreeUpgrade()
        {
            if (CanApplyUpgrades)
            {
                upgradeLevel++;
                if (OnUpgrade != null)
                {
                    OnUpgrade(this);
                }
                RecalculateAttributes();
            }
            else if (level < GameGlobals.MaxTurretLevel)
            {
                // XpToNextLevel is a total threshold, not a remainder, so adding the difference
                // puts xp exactly on it. IncXp then levels up once and raises OnUpgradeAvailable.
                IncXp(XpToNextLevel - xp); // Level up.
                upgradeLevel++;
                if (OnUpgrade != null)
                {
                    OnUpgrade(this);
                }
                RecalculateAttributes();
            }
            else
            {
                // Reached at max level with every unlocked upgrade already applied.
                return false; // No more upgrades available.
            }

            return true;
        }

        private void RecalculateAttributes()
        {
            attributes = GameGlobals.GetTurretAttributes(turretType, upgradeLevel);
        }

        /// <summary>
        /// OnShoot fires before stage.TurretShoot. OnUpgrade fires on each applied upgrade.
        /// OnUpgradeAvailable fires once per IncXp call that raised the level.
        /// </summary>
        public event Action<Turret> OnShoot;
        public event Action<Turret> OnUpgrade;
        public event Action<Turret> OnUpgradeAvailable;

        public int Xp
        {
            get
            {
                return xp;
            }
        }

        public int XpToNextLevel
        {
            get
            {
                // Returns 0 at max level. IncXp checks the level before comparing with this value,
                // so the 0 never causes endless level-ups.
                if (level < GameGlobals.MaxTurretLevel)
                {
                    return GameGlobals.TurretLevelUpXp(level);
                }
                return 0;
            }
        }

        public float XpProgress
        {
            get
            {
                // Gives progress within the current level as a fraction. For example, if the
                // thresholds for levels 1 and 2 were 100 and 250, then at level 2 with 175 xp this
                // is (175 - 100) / (250 - 100) = 0.5.
                int startXp = GameGlobals.TurretLevelUpXp(level - 1);
                return (float)(xp - startXp) / (float)(GameGlobals.TurretLevelUpXp(level) - startXp);
            }
        }

        public int Level
        {
            get
            {
                return level;
            }
        }

        /// <summary>
        /// The comparison delegate is created once and reused by every Sort call in Update.
        /// </summary>
        private static System.Comparison<Enemy> compareEnemies = new System.Comparison<Enemy>(CompareEnemies);




        public void Update()
        {
            switch (turretType)
            {
                case TurretTypes.Energy:
                    // At most one resource step happens per call, and the stamp is reset to now,
                    // so time beyond one interval is not carried over.
                    if (stage.Timer.TimeSince(lastResourceTime) >= GameGlobals.SolarPlantResourceInterval)
                    {
                        lastResourceTime = stage.Timer.TotalTime;

                        // Storage is capped at SolarPlantMaxResources. Once full, further ticks
                        // add nothing.
                        availableResources = Math.Min(availableResources + GameGlobals.SolarPlantResourceAmount, GameGlobals.SolarPlantMaxResources);
                    }

                    break;

                case TurretTypes.Radar:
                    tempEnemyList.Clear();

                    // Every stealth enemy in range is uncovered for RadarUncoverTime on each
                    // update, so the call repeats while the enemy stays in range.
                    stage.EntityHash.GetNearEntities<Enemy>(tempEnemyList, Position, attributes.Range);

                    foreach (Enemy enemy in tempEnemyList)
                    {
                        if (enemy.IsStealth)
                        {
                            enemy.Uncover(GameGlobals.RadarUncoverTime);
                        }
                    }

                    break;

                case TurretTypes.Amplifier:
                    // Do nothing.
                    break;

                default:
                    // Elapsed frame time is owed against the shot interval. A long frame can leave
                    // several intervals owed, and each owed interval fires one shot in the loop.
                    shootRefreshTime -= stage.Timer.LastInterval;

                    while (shootRefreshTime < 0)
                    {
                        // The enemy list is rebuilt on every shot, because earlier shots in the
                        // same frame may have killed or moved targets.
                        tempEnemyList.Clear();

                        stage.EntityHash.GetNearEntities<Enemy>(tempEnemyList, Position, attributes.Range);
                        if (tempEnemyList.Count > 0)
                        {
                            // Sorting by DistanceToBase in ascending order puts the enemy closest
                            // to the base at index 0, and that enemy is the one shot.
                            tempEnemyList.Sort(compareEnemies);

                            // Removes dead or incompatible enemies in place. The i-- keeps the
                            // index on the element that shifted into the removed slot.
                            for (int i = 0; i < tempEnemyList.Count; i++)
                            {
                                if (!tempEnemyList[i].IsAlive || !IsTargetCompatible(tempEnemyList[i]))
                                {
                                    tempEnemyList.RemoveAt(i);
                                    i--;
                                }
                            }
                        }

                        if (tempEnemyList.Count > 0)
                        {
                            // The target position is stored before OnShoot and TurretShoot, so
                            // their handlers can read LastEnemyShotPos.
                            lastEnemyShotPos = tempEnemyList[0].Position;
                            if (OnShoot != null)
                            {
                                OnShoot(this);
                            }
                            stage.TurretShoot(this);

                            // This local shadows the xp field. It only receives the amount
                            // InstantHit reports for a kill.
                            int xp = 0;

                            switch (turretType)
                            {
                                case TurretTypes.Bazooka:
                                case TurretTypes.AntiAir:
                                case TurretTypes.Artillery:
                                    // Projectile types only spawn a bullet here, and no xp is
                                    // added in this method for them.
                                    stage.SpawnBullet(this, tempEnemyList[0]);
                                    break;
                                case TurretTypes.Gatling:
                                case TurretTypes.Standard:
                                case TurretTypes.Flak:
                                case TurretTypes.Cannon:
                                    // Instant-hit types deal damage at once, and xp is added only
                                    // when the result is Killed.
                                    switch (stage.InstantHit(this, tempEnemyList[0], attributes.Damage, out xp))
                                    {
                                        case DamageResult.Killed:
                                            IncXp(xp);
                                            break;
                                    }
                                    break;
                                case TurretTypes.Freeze:
                                    // Freeze hits every remaining compatible enemy, not just the
                                    // first. It gains FreezeEnemyXpAmount for each kill in one
                                    // IncXp call.
                                    int killCount = 0;

                                    for (int i = 0; i < tempEnemyList.Count; i++)
                                    {
                                        switch (stage.FreezeEnemy(this, tempEnemyList[i], attributes.Damage))
                                        {
                                            case DamageResult.Killed:
                                                killCount++;
                                                break;
                                        }
                                    }

                                    if (killCount > 0)
                                    {
                                        IncXp(GameGlobals.FreezeEnemyXpAmount * killCount);
                                    }

                                    break;
                            }
                            // The next interval is added on top of the remaining debt. For
                            // example, at -5 with an interval of 30, the countdown becomes 25.
                            shootRefreshTime += ShotInterval;
                        }
                        else
                        {
                            // With no target the debt is dropped, which also ends the loop since 0
                            // < 0 is false. On the next frame the countdown goes negative again,
                            // so the turret fires as soon as a target appears.
                            shootRefreshTime = 0;
                        }
                    }

                    // This timed xp trickle applies only to firing types and is granted whether or
                    // not a shot was fired.
                    if (stage.Timer.TimeSince(lastXPGain) >= GameGlobals.TurretXpGainInterval)
                    {
                        lastXPGain = stage.Timer.TotalTime;
                        IncXp(GameGlobals.TurretXpGainAmount);
                    }

                    break;
            }
        }

        public int ReceiveResources(Enemy enemy, int resources)
        {
            // Only as much as the remaining capacity is accepted. For example, with a max of 100,
            // 90 stored and 25 offered, 10 is added and 10 is returned.
            int resourcesToAdd = System.Math.Min(GameGlobals.SolarPlantMaxResources - availableResources, resources);

            availableResources += resourcesToAdd;
            if (resourcesToAdd > 0)
            {
                // The stage is notified only when something was actually stored.
                stage.TurretReceivedResources(this, enemy);
            }
            return resourcesToAdd;
        }

        public Vector2 LastEnemyShotPos
        {
            get { return lastEnemyShotPos; }
        }

        /// <summary>
        /// Invisible enemies and civilians are always rejected. Anti-air and Flak accept only
        /// flying enemies, Standard accepts all, and the other firing types accept only ground
        /// enemies.
        /// </summary>
        private bool IsTargetCompatible(Enemy enemy)
        {
            if (!enemy.IsVisible)
                return false;

            if (enemy.SpawnData.Behavior == Enemy.EnemyBehavior.Civilian)
                return false;

            switch (turretType)
            {
                case TurretTypes.AntiAir:
                case TurretTypes.Flak:
                    return enemy.IsFlying;
                case TurretTypes.Standard:
                    return true;
                case TurretTypes.Bazooka:
                case TurretTypes.Cannon:
                case TurretTypes.Artillery:
                case TurretTypes.Gatling:
                case TurretTypes.Freeze:
                    return !enemy.IsFlying;
            }

            return true;
        }

        /// <summary>
        /// Orders enemies by ascending DistanceToBase.
        /// </summary>
        private static int CompareEnemies(Enemy e1, Enemy e2)
        {
            return e1.DistanceToBase.CompareTo(e2.DistanceToBase);
        }

        /// <summary>
        /// Shared by every turret and cleared before each use, so it holds valid data only inside
        /// one Update call.
        /// </summary>
        static List<Enemy> tempEnemyList = new List<Enemy>();

        /// <summary>
        /// Only whole gather units are collected, and the remainder stays in the plant. For
        /// example, 27 stored with a unit of 10 pays 20 and leaves 7. The stage is notified before
        /// the money is added.
        /// </summary>
        public bool GatherResources(Player player, out int gatheredResources)
        {
            gatheredResources = GatherableResources;

            if (gatheredResources > 0)
            {
                stage.TurretHarvest(this);
                player.IncMoney(gatheredResources);
                availableResources -= gatheredResources;
                return true;
            }

            return false;
        }

        Vector2 lastEnemyShotPos;
        int xp;

        /// <summary>
        /// One large gain can raise several levels in the loop, but OnUpgradeAvailable is raised
        /// only once. Xp is cumulative and is never reduced on level-up.
        /// </summary>
        public bool IncXp(int xp)
        {
            this.xp += xp;
            bool newLevel = false;
            while (level < GameGlobals.MaxTurretLevel && this.xp >= XpToNextLevel)
            {
                LevelUp();
                newLevel = true;
                if (level >= GameGlobals.MaxTurretLevel)
                {
                    break;
                }
            }

            if (newLevel && OnUpgradeAvailable != null)
            {
                OnUpgradeAvailable(this);
            }

            return newLevel;
        }

        /// <summary>
        /// Raises the level by one without touching xp or raising OnUpgradeAvailable, and reports
        /// the change to the stage.
        /// </summary>
        public void LevelUp()
        {
            level++;
            stage.TurretLevelUp(this);
        }
        /// <summary>
        /// Matching is case-sensitive. "Standard" and any unrecognised text both map to Standard.
        /// </summary>
        public static TurretTypes ParseTurretType(string text)
        {
            switch (text)
            {
                case "Energy":
                    return TurretTypes.Energy;
                case "Cannon":
                    return TurretTypes.Cannon;
                case "Bazooka":
                    return TurretTypes.Bazooka;
                case "Artillery":
                    return TurretTypes.Artillery;
                case "AntiAir":
                    return TurretTypes.AntiAir;
                case "Freeze":
                    return TurretTypes.Freeze;
                case "Radar":
                    return TurretTypes.Radar;
                case "Gatling":
                    return TurretTypes.Gatling;
                case "Amplifier":
                    return TurretTypes.Amplifier;
                case "Flak":
                    return TurretTypes.Flak;
                default:
                    return TurretTypes.Standard;
            }
        }

        /// <summary>
        /// Because Stock aliases Energy, Stock yields "Energy". Count falls to the default,
        /// "Standard".
        /// </summary>
        public static string TurretTypeText(TurretTypes turretType)
        {
            switch (turretType)
            {
                case TurretTypes.Energy:
                    return "Energy";
                case TurretTypes.Standard:
                    return "Standard";
                case TurretTypes.Cannon:
                    return "Cannon";
                case TurretTypes.Bazooka:
                    return "Bazooka";
                case TurretTypes.Artillery:
                    return "Artillery";
                case TurretTypes.AntiAir:
                    return "AntiAir";
                case TurretTypes.Freeze:
                    return "Freeze";
                case TurretTypes.Gatling:
                    return "Gatling";
                case TurretTypes.Radar:
                    return "Radar";
                case TurretTypes.Amplifier:
                    return "Amplifier";
                case TurretTypes.Flak:
                    return "Flak";
                default:
                    return "Standard";
            }
        }
        /// <summary>
        /// Titles are localized through translation keys. Count and any other unlisted value use
        /// the Standard title.
        /// </summary>
        public static string GetTurretTypeTitle(TurretTypes turretType)
        {
            switch (turretType)
            {
                case TurretTypes.Energy:
                    return LanguageExtender.Translate("TURRET_ENERGY_TITLE");
                case TurretTypes.Standard:
                    return LanguageExtender.Translate("TURRET_STANDARD_TITLE");
                case TurretTypes.Cannon:
                    return LanguageExtender.Translate("TURRET_CANNON_TITLE");
                case TurretTypes.Bazooka:
                    return LanguageExtender.Translate("TURRET_BAZOOKA_TITLE");
                case TurretTypes.Artillery:
                    return LanguageExtender.Translate("TURRET_ARTILLERY_TITLE");
                case TurretTypes.AntiAir:
                    return LanguageExtender.Translate("TURRET_ANTIAIR_TITLE");
                case TurretTypes.Freeze:
                    return LanguageExtender.Translate("TURRET_FREEZE_TITLE");
                case TurretTypes.Gatling:
                    return LanguageExtender.Translate("TURRET_GATLING_TITLE");
                case TurretTypes.Radar:
                    return LanguageExtender.Translate("TURRET_RADAR_TITLE");
                case TurretTypes.Amplifier:
                    return LanguageExtender.Translate("TURRET_AMPLIFIER_TITLE");
                case TurretTypes.Flak:
                    return LanguageExtender.Translate("TURRET_FLAK_TITLE");
                default:
                    return LanguageExtender.Translate("TURRET_STANDARD_TITLE");
            }
        }

        /// <summary>
        /// Descriptions follow the same key scheme and fall back to the Standard description.
        /// </summary>
        public static string GetTurretTypeDescription(TurretTypes turretType)
        {
            switch (turretType)
            {
                case TurretTypes.Energy:
                    return LanguageExtender.Translate("TURRET_ENERGY_DESCRIPTION");
                case TurretTypes.Standard:
                    return LanguageExtender.Translate("TURRET_STANDARD_DESCRIPTION");
                case TurretTypes.Cannon:
                    return LanguageExtender.Translate("TURRET_CANNON_DESCRIPTION");
                case TurretTypes.Bazooka:
                    return LanguageExtender.Translate("TURRET_BAZOOKA_DESCRIPTION");
                case TurretTypes.Artillery:
                    return LanguageExtender.Translate("TURRET_ARTILLERY_DESCRIPTION");
                case TurretTypes.AntiAir:
                    return LanguageExtender.Translate("TURRET_ANTIAIR_DESCRIPTION");
                case TurretTypes.Freeze:
                    return LanguageExtender.Translate("TURRET_FREEZE_DESCRIPTION");
                case TurretTypes.Gatling:
                    return LanguageExtender.Translate("TURRET_GATLING_DESCRIPTION");
                case TurretTypes.Radar:
                    return LanguageExtender.Translate("TURRET_RADAR_DESCRIPTION");
                case TurretTypes.Amplifier:
                    return LanguageExtender.Translate("TURRET_AMPLIFIER_DESCRIPTION");
                case TurretTypes.Flak:
                    return LanguageExtender.Translate("TURRET_FLAK_DESCRIPTION");
                default:
                    return LanguageExtender.Translate("TURRET_STANDARD_DESCRIPTION");
            }
        }
    }
}
