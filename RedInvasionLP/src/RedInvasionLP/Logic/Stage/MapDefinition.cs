/*
 * Turns a map's XML into a tile grid plus lists of bases, spawn points, care package pads and
 * fixed turrets, and caches one parsed map per name. FromXml reads the <Tiles> text one character
 * per cell: it fills the grid and, for some characters, also adds the cell to a list. It then
 * reads each <Turret> element. MapDefinitionManager.GetDefinition is the only caller shown: it
 * loads and parses a map the first time its name is asked for, and returns the same object on
 * every later call.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quasar.ContentPipeline;
using Quasar.Global;

namespace RedInvasionLP.Logic.Stage
{
    // the layout of a map: its tiles, the bases enemies walk to, the points they spawn at,
    // the care package pads and the turrets that stand on it from the start
    class MapDefinition
    {
        #region Definitions
        /// <summary>
        /// A spawn cell is stored as Walkable, so the grid cannot tell it apart from road; only
        /// SpawnPoints records it.
        /// </summary>
        public enum TileContents
        {
            None,
            Walkable,
            Base,
            TurretPoint,
            CarePackage,
            Water,
            Decoration
        }

        public class SpawnPoint
        {
            Int2 position;

            public Int2 Position => position;

            public SpawnPoint(Int2 position) => this.position = position;
        }

        public class FixedTurret
        {
            Int2 position;
            Turret.TurretTypes turretType;

            public Int2 Position => position;
            public Turret.TurretTypes TurretType => turretType;

            public FixedTurret(Int2 position, Turret.TurretTypes turretType)
            {
                this.position = position;
                this.turretType = turretType;
            }
        }
        #endregion

        #region Vars
        Int2 size;
        /// <summary>
        /// Indexed [x, y] with Size.X columns and Size.Y rows, so it matches Int2 cell positions.
        /// </summary>
        TileContents[,] contents;
        /// <summary>
        /// These lists are filled in reading order: row by row from y = 0, then left to right
        /// within each row.
        /// </summary>
        List<Int2> basePositions = new List<Int2>();
        List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
        List<Int2> carePackagePositions = new List<Int2>();
        List<FixedTurret> turrets = new List<FixedTurret>();
        #endregion

        #region Access
        public Int2 Size => size;
        public TileContents[,] Contents => contents;
        /// <summary>
        /// These return the definition's own lists, not copies. A change made through them stays in
        /// the cached definition that every later GetDefinition call for the same name returns.
        /// </summary>
        public List<Int2> BasePositions => basePositions;
        public List<SpawnPoint> SpawnPoints => spawnPoints;
        public List<Int2> CarePackagePositions => carePackagePositions;
        public List<FixedTurret> Turrets => turrets;
        #endregion

        // reads a map: each line of <Tiles> is a row of cells, from y = 0 up;
        // '.' empty, '#' road, 'S' road where enemies spawn, 'B' base, 'T' turret point,
        // 'C' care package pad, '~' water, 'D' decoration; <Turret x y type/> a fixed turret
        public static MapDefinition FromXml(XElement xe)
        {
            var def = new MapDefinition();
            var rows = new List<string>();
            // Blank lines are skipped and each line is trimmed, so indentation and a '\r' before
            // each '\n' do not become cells. A missing <Tiles> element throws here.
            foreach (var line in xe.Element("Tiles").Value.Split('\n'))
                if (line.Trim().Length > 0)
                    rows.Add(line.Trim());

            // The width comes from the first row. An empty <Tiles> throws here. A later row
            // shorter than the first throws on rows[y][x], and characters past the width in a
            // longer row are ignored.
            def.size = new Int2(rows[0].Length, rows.Count);
            def.contents = new TileContents[def.size.X, def.size.Y];
            for (int y = 0; y < def.size.Y; y++)
                for (int x = 0; x < def.size.X; x++)
                {
                    var cell = new Int2(x, y);
                    // For example, a first row "#SB" gives (0,0) Walkable, (1,0) Walkable plus a
                    // spawn point, and (2,0) Base plus a base position.
                    switch (rows[y][x])
                    {
                        case '#': def.contents[x, y] = TileContents.Walkable; break;
                        case 'S':
                            def.contents[x, y] = TileContents.Walkable;
                            def.spawnPoints.Add(new SpawnPoint(cell));
                            break;
                        case 'B':
                            def.contents[x, y] = TileContents.Base;
                            def.basePositions.Add(cell);
                            break;
                        case 'T': def.contents[x, y] = TileContents.TurretPoint; break;
                        case 'C':
                            def.contents[x, y] = TileContents.CarePackage;
                            def.carePackagePositions.Add(cell);
                            break;
                        case '~': def.contents[x, y] = TileContents.Water; break;
                        case 'D': def.contents[x, y] = TileContents.Decoration; break;
                        // Any other character, '.' included, is an empty cell.
                        default: def.contents[x, y] = TileContents.None; break;
                    }
                }

            // Turrets are direct children of the root. Their x and y are not checked against the
            // grid size or against a 'T' cell.
            foreach (var turretEle in xe.Elements("Turret"))
                def.turrets.Add(new FixedTurret(new Int2(turretEle.ParseIntAttribute("x"), turretEle.ParseIntAttribute("y")),
                    Turret.ParseTurretType(turretEle.GetAttribute("type"))));

            return def;
        }
    }

    // loads the maps by name from Content/Maps, once each
    static class MapDefinitionManager
    {
        /// <summary>
        /// Holds every map loaded so far, keyed by the exact name passed in. Entries are never
        /// removed.
        /// </summary>
        static Dictionary<string, MapDefinition> definitions = new Dictionary<string, MapDefinition>();

        public static MapDefinition GetDefinition(string name)
        {
            MapDefinition def;
            if (!definitions.TryGetValue(name, out def))
            {
                // The asset name is "Maps/" plus the map name. Only the root element of the parsed
                // XML text is passed on.
                var source = Engine.ContentManager.Load<XmlSource>("Maps/" + name);
                def = MapDefinition.FromXml(XDocument.Parse(source.XmlCode).Root);
                definitions.Add(name, def);
            }
            return def;
        }
    }
}
