/*
 * Central tuning table for the game: constants for timings, ranges, amounts and care-package
 * effects, plus pure lookup methods that turn enemy spawn data and turret type/upgrade level into
 * numbers. Enemy speed, prize money and health each pick a base value by behavior, then apply a
 * boss multiplier; money and health also scale exponentially with level. Turret costs chain
 * together: SellPrice adds TurretPrice to one UpgradePrice per level already bought, and
 * UpgradePrice itself derives from TurretPrice. GetTurretAttributes uses the private
 * GetUpgradeValue to pick one of six per-level values. No mutable state is shared; levelUpXp is
 * only read.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;
using static RedInvasionLP.Logic.Stage.Enemy;
using static RedInvasionLP.Logic.Stage.Turret;
namespace RedInvasionLP.Logic
{
    static class GameGlobals
    {
        /// <summary>
        /// Many ranges below are written in cells and multiplied by this, as are the civilian speed
        /// and the amplifier range. Other literal speeds and GetTurretDefaultRange values are not,
        /// so changing it rescales only part of the table.
        /// </summary>
        public const float CellSize = 10;
        public const int BossLives = 4;

        public static readonly Vector2 CursorSpeed = new Vector2(80, -80);

        public const int SolarPlantResourceInterval = 20000;
        public const int SolarPlantResourceAmount = 20;
        public const int SolarPlantMaxResources = 500;
        public const int SolarPlantGatherAmount = 100;
        public const float SolarPlantRange = 4;

        public const int CivilianExtraMoney = 250;

        public const int TurretXpGainInterval = 10000;
        public const int TurretXpGainAmount = 100;

        public const int FreezeEnemyXpAmount = 50;
        public const float FreezeFactor = 0.25f;

        public const float AmplifierRange = 1.01f;
        public const float AmplifierDamageEffect = 0.25f;

        public const float RadarStationRange = 4;
        public const int RadarUncoverTime = 200;

        public static readonly Int2 BaseSize = new Int2(1, 1);
        public const int RandomWaveInterval = 30000;

        public const int CarePackageMoneyAmount = 1500;
        public const int CarePackageSpyPlaneDuration = 30 * 1000;

        public const int CarePackageAirStrikeTileInterval = 100;
        public const int CarePackageAirStrikeMinDamage = 1250;
        public const float CarePackageAirStrikeDamagePercent = 0.2f;

        public const float CarePackageBombardmentRadius = 25;
        public const int CarePackageBombardmentMinDamage = 3000;
        public const float CarePackageBombardmentDamagePercent = 0.35f;

        public const int CarePackageEMPMinDamage = 4000;
        public const float CarePackageEMPDamagePercent = 0.25f;
        public const float CarePackageEMPRadius = 20;
        public const int CarePackageEMPDuration = 15000;

        public const float CarePackageExperienceRadius = 13.75f;

        /// <summary>
        /// 1000 / 2 is integer division done at compile time, giving 500; EnemyReachedBaseTime is
        /// the same.
        /// </summary>
        public const int EnemyDeadTime = 1000 / 2;
        public const int EnemyReachedBaseTime = 1000 / 2;
        public const int EnemySpawnDistance = 5;

        /// <summary>
        /// Each entry is four times the previous one. The entry at index n is the threshold for
        /// level n + 1 and is read only through TurretLevelUpXp. Its five entries cover levels 1 to
        /// 5.
        /// </summary>
        private static int[] levelUpXp = new int[] { 1000, 4000, 16000, 64000, 256000 };
        public const int MaxTurretLevel = 6;

        /// <summary>
        /// Speed depends only on behavior and the boss flag; level plays no part. The spawn data is
        /// passed by ref but only read.
        /// </summary>
        public static float EnemySpeed(ref EnemySpawnData spawnData)
        {
            float speed;
            switch (spawnData.Behavior)
            {
                // The default label is stacked on Standard, so any behavior not listed moves at
                // 3.5.
                default:
                case EnemyBehavior.Standard:
                    speed = 3.5f;
                    break;
                case EnemyBehavior.FlyingLight:
                    speed = 4.5f;
                    break;
                case EnemyBehavior.FlyingArmored:
                    speed = 3;
                    break;
                case EnemyBehavior.FlyingHeavy:
                    speed = 2;
                    break;
                case EnemyBehavior.Civilian:
                    // Derived from CellSize: 10 * 0.4 = 4.
                    speed = CellSize * 0.4f;
                    break;
                case EnemyBehavior.Bike:
                    speed = 10;
                    break;
                case EnemyBehavior.Fast:
                    speed = 6.5f;
                    break;
                case EnemyBehavior.Hard:
                    speed = 2;
                    break;
            }

            // Bosses are slowed rather than sped up. For example, a Bike boss moves at 10 * 0.35 =
            // 3.5, the same as a normal Standard enemy.
            if (spawnData.IsBoss)
                speed *= 0.35f;

            return speed;
        }

        /// <summary>
        /// Base prize by behavior, times 15 for a boss, then times 1.1^Level, truncated to int.
        /// Example: a Hard boss at level 5 gives 10 * 15 = 150, and 150 * 1.61051 ≈ 241.6, returned
        /// as 241. Civilians stay at 0 for any level.
        /// </summary>
        public static int EnemyMoneyPrize(ref EnemySpawnData spawnData)
        {
            int money;
            switch (spawnData.Behavior)
            {
                default:
                case EnemyBehavior.Standard:
                    money = 5;
                    break;
                case EnemyBehavior.FlyingLight:
                    money = 5;
                    break;
                case EnemyBehavior.FlyingArmored:
                    money = 10;
                    break;
                case EnemyBehavior.FlyingHeavy:
                    money = 10;
                    break;
                case EnemyBehavior.Bike:
                    money = 5;
                    break;
                case EnemyBehavior.Civilian:
                    money = 0;
                    break;
                case EnemyBehavior.Fast:
                    money = 5;
                    break;
                case EnemyBehavior.Hard:
                    money = 10;
                    break;
            }

            if (spawnData.IsBoss)
                money *= 15;

            // Scale over level
            float multiplier = (float)System.Math.Pow(1.1f, spawnData.Level);
            // The cast truncates toward zero, so small prizes grow in whole steps only once
            // 1.1^Level pushes them past the next integer.
            money = (int)(money * multiplier);

            return money;
        }

        /// <summary>
        /// Returns the enemy health for the given spawn data.
        /// </summary>
        /// <param name="spawnData">The spawn data of the enemy to return the health for.</param>
        /// <returns>The enemy health for the given spawn data.</returns>
        public static int EnemyHealth(ref EnemySpawnData spawnData)
        {
            // Health scales by 1.12 per level, faster than the 1.1 used for money. Example: a
            // FlyingHeavy boss at level 10 gives 500 * 20 = 10000, then 10000 * 1.12^10 (about
            // 3.1058), or about 31058 after truncation.
            int health;
            switch (spawnData.Behavior)
            {
                // As in the other lookups, default shares Standard's value, so unlisted behaviors
                // get 100.
                default:
                case EnemyBehavior.Standard:
                    health = 100;
                    break;
                case EnemyBehavior.Fast:
                    health = 80;
                    break;
                case EnemyBehavior.Civilian:
                    health = 50;
                    break;
                case EnemyBehavior.Bike:
                    health = 30;
                    break;
                case EnemyBehavior.FlyingHeavy:
                    health = 500;
                    break;
                case EnemyBehavior.Hard:
                    health = 350;
                    break;
                case EnemyBehavior.FlyingArmored:
                    health = 150;
                    break;
            }

            // The boss factor is applied before level scaling; both multiply, so the order does
            // not change the result beyond float rounding.
            if (spawnData.IsBoss)
                health *= 20;

            // Scale over level
            float multiplier = (float)System.Math.Pow(1.12f, spawnData.Level);
            health = (int)(health * multiplier);

            return health;
        }

        /// <summary>
        /// The helper class to get the upgrade values.
        /// </summary>
        /// <typeparam name="T">The Type of Value to return.</typeparam>
        /// <param name="upgradeLevel">The upgrade level.</param>
        /// <param name="stock">The stock value.</param>
        /// <param name="level1">The first upgrade level value.</param>
        /// <param name="level2">The second upgrade level value.</param>
        /// <param name="level3">The third upgrade level value.</param>
        /// <param name="level4">The fourth upgrade level value.</param>
        /// <param name="level5">The fifth upgrade level value.</param>
        /// <returns>A upgradelevel specific value.</returns>
        private static T GetUpgradeValue<T>(TurretUpgradeLevel upgradeLevel, T stock, T level1, T level2, T level3, T level4, T level5)
        {
            // A level outside the six listed values returns default(T), which is 0 for the int and
            // float uses in GetTurretAttributes, so such a level would give zero damage, range or
            // multipliers.
            switch (upgradeLevel)
            {
                case TurretUpgradeLevel.Stock:
                    return stock;
                case TurretUpgradeLevel.Level1:
                    return level1;
                case TurretUpgradeLevel.Level2:
                    return level2;
                case TurretUpgradeLevel.Level3:
                    return level3;
                case TurretUpgradeLevel.Level4:
                    return level4;
                case TurretUpgradeLevel.Level5:
                    return level5;
                default:
                    return default(T);
            }
        }

        /// <summary>
        /// Returns the sellprice for the given turret type.
        /// </summary>
        /// <param name="turretType">The type of turret to return the sellprice for.</param>
        /// <returns>The sellprice for the given turret type.</returns>
        public static int SellPrice(TurretTypes turretType, TurretUpgradeLevel currentUpgradeLevel)
        {
            // The purchase price plus every upgrade step already paid for, then 80% of that total.
            // Example: a Standard turret whose level has integer value 2 gives 200 + UpgradePrice
            // at 1 (240) + UpgradePrice at 0 (120) = 560, and 560 * 8 / 10 = 448.
            int price = TurretPrice(turretType);

            // The loop counts down through the integer values below the current level to 0, adding
            // one UpgradePrice per value. When the current level's value is 0, the loop body never
            // runs and only the base price counts.
            for (TurretUpgradeLevel i = currentUpgradeLevel - 1; (int)i >= 0; --i)
            {
                price += UpgradePrice(turretType, i);
            }

            // Multiplying before dividing keeps integer precision; the division truncates, so 80%
            // of 999 is 799.
            return (price * 8) / 10; // We're gettin 80% of our money back
        }

        /// <summary>
        /// Returns the price for the given turret type.
        /// </summary>
        /// <param name="turretType">The type of turret to return the price for.</param>
        /// <returns>The price for the given turret type.</returns>
        public static int TurretPrice(TurretTypes turretType)
        {
            // Unlisted types cost 0, which also makes their UpgradePrice and SellPrice 0.
            switch (turretType)
            {
                case TurretTypes.Standard:
                    return 200;
                case TurretTypes.AntiAir:
                    return 250;
                case TurretTypes.Flak:
                    return 400;
                case TurretTypes.Artillery:
                    return 600;
                case TurretTypes.Cannon:
                    return 400;
                case TurretTypes.Bazooka:
                    return 300;
                case TurretTypes.Freeze:
                    return 500;
                case TurretTypes.Gatling:
                    return 1000;
                case TurretTypes.Energy:
                    return 200;
                case TurretTypes.Radar:
                    return 250;
                case TurretTypes.Amplifier:
                    return 500;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the upgradeprice for the given turret type at the given level.
        /// </summary>
        /// <param name="turretType">The type of the turret.</param>
        /// <param name="currentLevel">The current level of the turret.</param>
        /// <returns>The upgradeprice for the given turret type at the given level.</returns>
        public static int UpgradePrice(TurretTypes turretType, TurretUpgradeLevel currentLevel)
        {
            // Each step costs 60% of the base price times 2 raised to the level being left, so
            // costs double per level. Example: Gatling at integer value 3 gives 1000 * 8 * 0.6 =
            // 4800. The result is truncated to int.
            return (int)(TurretPrice(turretType) * System.Math.Pow(2, (int)currentLevel) * 0.6f);
        }

        /// <summary>
        /// These literals match the stock Range from GetTurretAttributes at CellSize 10 (Standard
        /// 2.5 * 10 = 25, Freeze 1.5 * 10 = 15, Gatling 1.7 * 10 = 17, and so on). Only Amplifier
        /// is computed from CellSize, so changing CellSize makes the rest diverge from the
        /// attribute ranges.
        /// </summary>
        public static float GetTurretDefaultRange(TurretTypes turretType)
        {
            switch (turretType)
            {
                case TurretTypes.AntiAir:
                    return 35;
                case TurretTypes.Artillery:
                    return 45;
                case TurretTypes.Bazooka:
                    return 35;
                case TurretTypes.Cannon:
                    return 30;
                case TurretTypes.Standard:
                    return 25;
                case TurretTypes.Energy:
                    return 40;
                case TurretTypes.Flak:
                    return 25;
                case TurretTypes.Freeze:
                    return 15;
                case TurretTypes.Amplifier:
                    // 10 + 0.1 = 10.1, just over one cell, and equal to AmplifierRange * CellSize
                    // (1.01 * 10).
                    return CellSize + 0.1f;
                case TurretTypes.Gatling:
                    return 17;
                case TurretTypes.Radar:
                    return 40;
                default:
                    return 25;
            }
        }

        /// <summary>
        /// Builds a fresh TurretAttributes on each call. Only the fields assigned for the given
        /// type are set; the rest keep whatever the constructor leaves. Energy, Radar and Amplifier
        /// get a Range only, Freeze gets no damage multipliers, and unlisted types come back
        /// untouched. Upgrade-dependent fields go through GetUpgradeValue, and ranges in cells are
        /// multiplied by CellSize.
        /// </summary>
        public static TurretAttributes GetTurretAttributes(TurretTypes turretType, TurretUpgradeLevel level)
        {
            TurretAttributes attributes = new TurretAttributes();

            switch (turretType)
            {
                case TurretTypes.Standard:
                    // Damage doubles per level, so Level5 is 50 * 2^5 = 1600. Every damaging type
                    // follows this doubling pattern.
                    attributes.Damage = GetUpgradeValue<int>(level, 50, 100, 200, 400, 800, 1600);
                    attributes.ShotInterval = 1250;
                    // Range grows by 0.2 cells (2 units at CellSize 10) per level; at Level3 it is
                    // 3.1 * 10 = 31.
                    attributes.Range = GetUpgradeValue<float>(level, 2.5f, 2.7f, 2.9f, 3.1f, 3.3f, 3.5f) * CellSize;
                    attributes.ArmoredDamage = 0.5f;
                    attributes.LightDamage = GetUpgradeValue<float>(level, 1.0f, 1.2f, 1.4f, 1.6f, 1.8f, 2.0f);
                    attributes.SplashRange = 0;
                    attributes.ProjectileType = ProjectileTypes.InstantHit;
                    attributes.FlyingDamage = 0.5f;
                    break;
                case TurretTypes.AntiAir:
                    attributes.Damage = GetUpgradeValue<int>(level, 100, 200, 400, 800, 1600, 3200);
                    attributes.ShotInterval = 1500;
                    attributes.Range = GetUpgradeValue<float>(level, 3.5f, 3.7f, 3.9f, 4.1f, 4.3f, 4.5f) * CellSize;
                    attributes.ArmoredDamage = 0.8f;
                    attributes.LightDamage = 1.0f;
                    // Splash grows from 0.1 to 0.6 cells, which is 1 to 6 units at CellSize 10.
                    attributes.SplashRange = GetUpgradeValue<float>(level, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f) * CellSize;
                    attributes.BulletSpeed = 32.5f;
                    attributes.ProjectileType = ProjectileTypes.Missile;
                    attributes.FlyingDamage = 1.0f;
                    break;
                case TurretTypes.Flak:
                    attributes.Damage = GetUpgradeValue<int>(level, 30, 60, 120, 240, 480, 960);
                    attributes.ShotInterval = 350;
                    attributes.Range = GetUpgradeValue<float>(level, 2.5f, 2.7f, 2.9f, 3.1f, 3.3f, 3.5f) * CellSize;
                    attributes.ArmoredDamage = GetUpgradeValue<float>(level, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f);
                    attributes.LightDamage = 0.4f;
                    attributes.SplashRange = 0;
                    attributes.ProjectileType = ProjectileTypes.InstantHit;
                    attributes.FlyingDamage = 1.0f;
                    break;
                case TurretTypes.Cannon:
                    attributes.Damage = GetUpgradeValue<int>(level, 150, 300, 600, 1200, 2400, 4800);
                    attributes.ShotInterval = 2500;
                    attributes.Range = GetUpgradeValue<float>(level, 3f, 3.2f, 3.4f, 3.6f, 3.8f, 4f) * CellSize;
                    attributes.ArmoredDamage = GetUpgradeValue<float>(level, 1.6f, 1.8f, 2.0f, 2.2f, 2.4f, 2.6f);
                    attributes.LightDamage = 0.5f;
                    // SplashRange is left unset here, while Standard, Flak and Gatling set it to 0
                    // explicitly.
                    attributes.ProjectileType = ProjectileTypes.InstantHit;
                    // FlyingDamage is 0 for Cannon, Bazooka, Artillery and Gatling, 0.5 for
                    // Standard, and 1.0 for AntiAir and Flak.
                    attributes.FlyingDamage = 0;
                    break;
                case TurretTypes.Bazooka:
                    attributes.Damage = GetUpgradeValue<int>(level, 50, 100, 200, 400, 800, 1600);
                    attributes.ShotInterval = 1500;
                    attributes.Range = GetUpgradeValue<float>(level, 3.5f, 3.7f, 3.9f, 4.1f, 4.3f, 4.5f) * CellSize;
                    attributes.ArmoredDamage = GetUpgradeValue<float>(level, 1.4f, 1.55f, 1.7f, 1.85f, 2f, 2.15f);
                    attributes.LightDamage = 0.8f;
                    attributes.SplashRange = GetUpgradeValue<float>(level, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f) * CellSize;
                    attributes.BulletSpeed = 42.5f;
                    attributes.ProjectileType = ProjectileTypes.Missile;
                    attributes.FlyingDamage = 0;
                    break;
                case TurretTypes.Artillery:
                    attributes.Damage = GetUpgradeValue<int>(level, 75, 150, 300, 600, 1200, 2400);
                    attributes.ShotInterval = 3500;
                    attributes.Range = GetUpgradeValue<float>(level, 4.5f, 4.7f, 4.9f, 5.1f, 5.3f, 5.5f) * CellSize;
                    attributes.ArmoredDamage = 0.8f;
                    attributes.LightDamage = 1.2f;
                    attributes.BulletSpeed = 40f;
                    attributes.SplashRange = GetUpgradeValue<float>(level, 0.8f, 0.9f, 1.0f, 1.1f, 1.2f, 1.3f) * CellSize;
                    attributes.ProjectileType = ProjectileTypes.Ballistic;
                    attributes.FlyingDamage = 0;
                    break;
                case TurretTypes.Gatling:
                    attributes.Damage = GetUpgradeValue<int>(level, 60, 120, 240, 480, 960, 1920);
                    attributes.ShotInterval = 250;
                    attributes.Range = GetUpgradeValue<float>(level, 1.7f, 1.9f, 2.1f, 2.3f, 2.5f, 2.7f) * CellSize;
                    attributes.ArmoredDamage = 0.25f;
                    attributes.LightDamage = GetUpgradeValue<float>(level, 1.0f, 1.2f, 1.4f, 1.6f, 1.8f, 2.0f);
                    attributes.BulletSpeed = 0;
                    attributes.SplashRange = 0;
                    attributes.ProjectileType = ProjectileTypes.InstantHit;
                    attributes.FlyingDamage = 0;
                    break;
                case TurretTypes.Freeze:
                    // Freeze is the only type whose ShotInterval depends on level: it drops by 200
                    // per level from 3000 to 2000, while Damage rises by 200 from 1000 to 2000.
                    attributes.ShotInterval = GetUpgradeValue<int>(level, 3000, 2800, 2600, 2400, 2200, 2000);
                    attributes.Range = GetUpgradeValue<float>(level, 1.5f, 1.7f, 1.9f, 2.1f, 2.3f, 2.5f) * CellSize;
                    attributes.Damage = GetUpgradeValue<int>(level, 1000, 1200, 1400, 1600, 1800, 2000);
                    break;
                case TurretTypes.Energy:
                    // Four cells, or 40 units. The same cell count appears as RadarStationRange
                    // and SolarPlantRange above.
                    attributes.Range = CellSize * 4;
                    break;
                case TurretTypes.Radar:
                    attributes.Range = CellSize * 4;
                    break;
                case TurretTypes.Amplifier:
                    // Same 10.1 value as in GetTurretDefaultRange.
                    attributes.Range = CellSize + 0.1f;
                    break;
            }

            return attributes;
        }

        /// <summary>
        /// Will return the amount of XP required for the given level.
        /// </summary>
        /// <param name="currentLevel">The level we're asking for (NOT currentLevel + 1).</param>
        /// <returns>The XP needed for the given level.</returns>
        public static int TurretLevelUpXp(int currentLevel)
        {
            // Levels 1 to 5 map to levelUpXp[level - 1], so level 3 returns 16000. Zero, negative
            // values and anything above 5, including MaxTurretLevel (6), return 0.
            return currentLevel > 0 && currentLevel <= levelUpXp.Length ? levelUpXp[currentLevel - 1] : 0;
        }
    }
}
