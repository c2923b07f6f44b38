/*
 * Holds the data for one enemy wave and one care package drop, each built from the attributes of
 * an XML element by its static FromXml. A wave records when it starts, which spawn point indices
 * it uses, the enemy behavior, level and count, and boss and stealth flags. A care package records
 * its time and its CarePackages kind. Kinds are mapped from text when parsing, and back to a
 * display name and a translated description for showing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using static RedInvasionLP.Logic.Stage.Enemy;
using RedInvasionLP.Logic.Stage;
using Quasar.Global;

namespace RedInvasionLP.Logic
{
	/// <summary>
	/// Values are read through properties and written either one by one through the Set methods or
	/// all at once by FromXml.
	/// </summary>
	class WaveDefinition
	{
		private int time;
		public int Time
		{
			get { return time; }
		}

		public void SetTime(int time)
		{
			this.time = time;
		}

		/// <summary>
		/// The getter returns this same list instance, so a caller that changes the returned list
		/// changes the wave.
		/// </summary>
		private List<int> spawnPoints = new List<int>();

		public List<int> SpawnPoints
		{
			get { return spawnPoints; }
		}

		public void AddSpawnPoint(int spawnPointIndex)
		{
			spawnPoints.Add(spawnPointIndex);
		}

		private bool isBoss;

		public bool IsBoss
		{
			get { return isBoss; }
		}

		public void SetIsBoss(bool isBoss)
		{
			this.isBoss = isBoss;
		}

		private bool isStealth;

		public bool IsStealth
		{
			get { return isStealth; }
		}

		public void SetIsStealth(bool isStealth)
		{
			this.isStealth = isStealth;
		}

		private int enemyCount;

		public int EnemyCount
		{
			get { return enemyCount; }
		}

		public void SetEnemyCount(int enemyCount)
		{
			this.enemyCount = enemyCount;
		}

		private EnemyBehavior enemyType;

		public EnemyBehavior EnemyType
		{
			get { return enemyType; }
		}

		public void SetEnemyType(EnemyBehavior enemyType)
		{
			this.enemyType = enemyType;
		}

		private int enemyLevel;

		public int EnemyLevel
		{
			get { return enemyLevel; }
		}

		public void SetEnemyLevel(int enemyLevel)
		{
			this.enemyLevel = enemyLevel;
		}

		/// <summary>
		/// Reads each attribute with the XML helper extensions and writes the fields directly,
		/// bypassing the Set methods. The spawnpoints list attribute is appended to the still-empty
		/// spawn point list, and type goes through Enemy.ParseEnemyBehavior.
		/// </summary>
		public static WaveDefinition FromXml(XElement xe)
		{
			WaveDefinition wd = new WaveDefinition();
			wd.time = xe.ParseIntAttribute("time");
			wd.spawnPoints.AddRange(xe.ParseIntListAttribute("spawnpoints"));
			wd.enemyType = Enemy.ParseEnemyBehavior(xe.GetAttribute("type"));
			wd.enemyLevel = xe.ParseIntAttribute("level");
			wd.enemyCount = xe.ParseIntAttribute("count");
			wd.isBoss = xe.ParseBoolAttribute("boss");
			wd.isStealth = xe.ParseBoolAttribute("stealth");
			return wd;
		}
	}

	partial class CarePackageDefinition
	{
		private int time;
		public int Time
		{
			get { return time; }
		}

		private CarePackages carePackageType;

		public CarePackages CarePackageType
		{
			get { return carePackageType; }
		}

		/// <summary>
		/// Reads time as an integer and maps the type attribute text through ParseCarePackageType.
		/// </summary>
		public static CarePackageDefinition FromXml(XElement xe)
		{
			CarePackageDefinition definition = new CarePackageDefinition();
			definition.time = xe.ParseIntAttribute("time");
			definition.carePackageType = ParseCarePackageType(xe.GetAttribute("type"));
			return definition;
		}

		/// <summary>
		/// Matching is exact and case-sensitive. Any other text, such as "money" or a null string,
		/// falls to the default and gives CarePackages.Random rather than failing.
		/// </summary>
		public static CarePackages ParseCarePackageType(string text)
		{
			switch (text)
			{
				case "Money":
					return CarePackages.Money;
				case "AirStrike":
					return CarePackages.AirStrike;
				case "Bombardment":
					return CarePackages.Bombardment;
				case "EMP":
					return CarePackages.EMP;
				case "Experience":
					return CarePackages.Experience;
				case "SpyPlane":
					return CarePackages.SpyPlane;
				default:
					return CarePackages.Random;
			}
		}

		public static string GetCarePackageText(CarePackages carePackage)
		{
			switch (carePackage)
			{
				case CarePackages.Money:
					return "Money";
				case CarePackages.AirStrike:
					return "AirStrike";
				case CarePackages.Bombardment:
                    return "Nuke";
				case CarePackages.SpyPlane:
					return "SpyPlane";
				case CarePackages.EMP:
					return "EMP";
				case CarePackages.Experience:
					return "Experience";
				default:
					return "Random";
			}
		}

		/// <summary>
		/// Each kind maps to a fixed language key passed to LanguageExtender.Translate. The Random
		/// key also covers any value not listed.
		/// </summary>
		public static string GetCarePackageDescription(CarePackages carePackage)
		{
			switch (carePackage)
			{
				case CarePackages.Money:
					return Quasar.Language.LanguageExtender.Translate("CAREPACKAGE_MONEY");
				case CarePackages.AirStrike:
					return Quasar.Language.LanguageExtender.Translate("CAREPACKAGE_AIRSTRIKE");
				case CarePackages.Bombardment:
                    return Quasar.Language.LanguageExtender.Translate("CAREPACKAGE_BOMBARDMENT");
				case CarePackages.EMP:
					return Quasar.Language.LanguageExtender.Translate("CAREPACKAGE_EMP");
				case CarePackages.Experience:
					return Quasar.Language.LanguageExtender.Translate("CAREPACKAGE_EXPERIENCE");
				case CarePackages.SpyPlane:
					return Quasar.Language.LanguageExtender.Translate("CAREPACKAGE_SPYPLANE");
				default:
					return Quasar.Language.LanguageExtender.Translate("CAREPACKAGE_RANDOM");
			}
		}
	}
}
