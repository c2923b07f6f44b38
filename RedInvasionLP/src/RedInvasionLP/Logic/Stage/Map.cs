/*
 * Holds the grid state of a level. This includes a per-cell walking direction and distance toward
 * the nearest base, which turret occupies each cell, and which care package slots are filled.
 * Paths are computed once in the constructor by a recursive flood fill that starts at the
 * perimeter of every base and spreads outward over walkable tiles. Turret and care package state
 * starts empty and is changed through the Place/Remove and Drop/Remove methods. Care package slots
 * are a list indexed in parallel with definition.CarePackagePositions.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace RedInvasionLP.Logic.Stage
{
    // maps enemy trails on the map. As enemies spawn, they follow the generated trail until
    // they reach their destination
    internal class Map
    {
        #region Definitions
        public enum Direction
        {
            /// <summary>
            /// None marks a cell the flood fill never reached, either because it is not walkable or
            /// because it is cut off from every base.
            /// </summary>
            None = -1,
            Up, Right, Down, Left
        }
        #endregion

        #region Data
        class PathData
        {
            Direction direction;
            int distanceToBase;

            public Direction Direction => direction;
            public int DistanceToBase => distanceToBase;
            public bool IsEmpty => direction == Direction.None;

            public void SetDirection(Direction direction, int distanceToBase)
            {
                this.direction = direction;
                this.distanceToBase = distanceToBase;
            }

            /// <summary>
            /// Cells start unreached; CheckPath fills them in.
            /// </summary>
            public PathData() => direction = Direction.None;
        }

        class TurretData
        {
            Turret turret;

            public bool HasTurret => turret != null;
            public Turret Turret => turret;

            public void SetTurret(Turret turret) => this.turret = turret;
            public void RemoveTurret() => turret = null;
        }

        class CarePackageData
        {
            bool hasCarePackage;
            CarePackages carePackageType;
            long dropTime;

            public bool HasCarePackage => hasCarePackage;
            public CarePackages CarePackageType => carePackageType;
            public long DropTime => dropTime;

            public void SetCarePackage(CarePackages packageType, long dropTime)
            {
                this.dropTime = dropTime;
                this.carePackageType = packageType;
                hasCarePackage = true;
            }

            /// <summary>
            /// Only the flag is cleared; the type and drop time stay until the next SetCarePackage.
            /// </summary>
            public void ClearCarePackage() => hasCarePackage = false;
        }
        #endregion

        #region Vars
        PathData[,] pathData;
        TurretData[,] turretData;
        MapDefinition definition;
        #endregion

        #region Access
        /// <summary>
        /// Unlike IsBaseCell and the other lookups further down, these two index the array
        /// directly, so the cell must lie inside the map.
        /// </summary>
        public Direction GetWalkDirection(Int2 cell) =>
            pathData[cell.X, cell.Y].Direction;

        public int GetDistanceToBase(Int2 cell) =>
            pathData[cell.X, cell.Y].DistanceToBase;

        public MapDefinition Definition => definition;
        #endregion

        #region Constructor
        public Map(MapDefinition definition)
        {
            this.definition = definition;
            LoadPaths();

            turretData = new TurretData[definition.Size.X, definition.Size.Y];
            for (int x = 0; x < definition.Size.X; x++)
                for (int y = 0; y < definition.Size.Y; y++)
                    turretData[x, y] = new TurretData();

            // carePackageData is created by its field initializer before this constructor body
            // runs, so one empty slot is added per care package position.
            for (int i = 0; i < definition.CarePackagePositions.Count; i++)
                carePackageData.Add(new CarePackageData());
        }

        // loads all enemy paths
        void LoadPaths()
        {
            pathData = new PathData[definition.Size.X, definition.Size.Y];
            for (int x = 0; x < definition.Size.X; x++)
                for (int y = 0; y < definition.Size.Y; y++)
                    pathData[x, y] = new PathData();

            foreach (var currentBasePos in definition.BasePositions)
            {
                var basePosition = currentBasePos;
                // baseMax is the inclusive opposite corner of the base. For example, a base at
                // (4,6) with size (2,2) spans (4,6) to (5,7).
                var baseMax = basePosition + GameGlobals.BaseSize - new Int2(1);

                // Each cell on the base's four edges seeds a search in the outward direction, with
                // distance 1 for the tile next to the base.
                for (int x = basePosition.X; x <= baseMax.X; x++)
                {
                    Int2 currentCell = new Int2(x, baseMax.Y);
                    CheckPath(currentCell, Direction.Down, 1);

                    currentCell = new Int2(x, basePosition.Y);
                    CheckPath(currentCell, Direction.Up, 1);
                }

                for (int y = basePosition.Y; y <= baseMax.Y; y++)
                {
                    Int2 currentCell = new Int2(basePosition.X, y);
                    CheckPath(currentCell, Direction.Right, 1);

                    currentCell = new Int2(baseMax.X, y);
                    CheckPath(currentCell, Direction.Left, 1);
                }
            }
        }

        // paths through the map and creates a trail
        void CheckPath(Int2 currentCell, Direction direction, int distanceToBase)
        {
            // The inverse vector steps away from currentCell. The stored direction is the one an
            // enemy on next must walk to reach currentCell, so following stored directions leads
            // back to a base.
            var next = currentCell + GetDirectionVector(direction, true);

            if (!GameMath.Between(0, definition.Size.X - 1, next.X) ||
                !GameMath.Between(0, definition.Size.Y - 1, next.Y))
                return;

            // A cell is skipped if it already holds an equal or shorter distance, and overwritten
            // if the new distance is shorter. So after all bases are processed, each reached cell
            // holds its shortest distance found to any base, and the recursion stops where no
            // improvement is possible.
            if (!pathData[next.X, next.Y].IsEmpty && pathData[next.X, next.Y].DistanceToBase <= distanceToBase)
                return;

            if (definition.Contents[next.X, next.Y] != MapDefinition.TileContents.Walkable)
                return;

            pathData[next.X, next.Y].SetDirection(direction, distanceToBase);

            // The search spreads from next in all four directions. The neighbour it came from is
            // rejected by the distance test above.
            CheckPath(next, Direction.Right, distanceToBase + 1);
            CheckPath(next, Direction.Up, distanceToBase + 1);
            CheckPath(next, Direction.Down, distanceToBase + 1);
            CheckPath(next, Direction.Left, distanceToBase + 1);
        }

        // gets the vector for a direction
        public static Int2 GetDirectionVector(Direction direction, bool inverse)
        {
            switch (direction)
            {
                case Direction.Down: return !inverse ? Int2.Down : Int2.Up;
                case Direction.Up: return !inverse ? Int2.Up : Int2.Down;
                case Direction.Left: return !inverse ? Int2.Left : Int2.Right;
                case Direction.Right: return !inverse ? Int2.Right : Int2.Left;
            }

            // Direction.None, or any other value, yields a zero vector.
            return Int2.Zero;
        }
        #endregion

        #region Turret Placing
        /// <summary>
        /// A cell qualifies only if its tile is a TurretPoint and no turret is stored there. The
        /// cell is not bounds-checked.
        /// </summary>
        public bool CanPlaceTurret(Int2 cell)
        {
            if (definition.Contents[cell.X, cell.Y] != MapDefinition.TileContents.TurretPoint)
                return false;

            if (turretData[cell.X, cell.Y].HasTurret)
                return false;

            return true;
        }

        /// <summary>
        /// This does not call CanPlaceTurret, and it replaces any turret reference already stored
        /// in the cell.
        /// </summary>
        public void PlaceTurret(Int2 cell, Turret turret) =>
            turretData[cell.X, cell.Y].SetTurret(turret);

        public void RemoveTurret(Int2 cell) =>
            turretData[cell.X, cell.Y].RemoveTurret();
        #endregion

        #region Care Packages
        List<CarePackageData> carePackageData = new List<CarePackageData>();

        // retrieves a random spawn for a care package
        public int GetRandomCarePackagePoint()
        {
            // get number of available packaging points
            var availableCount = 0;
            foreach (var cp in carePackageData)
                if (!cp.HasCarePackage)
                    availableCount++;

            // none available
            if (availableCount == 0)
                return -1;

            var randomInt = GameMath.Random.Next(availableCount);

            int spawnCount = 0;
            for (int i = 0; i < carePackageData.Count; i++)
                if (!carePackageData[i].HasCarePackage)
                {
                    if (spawnCount == randomInt)
                        return i;

                    spawnCount++;
                }

            return -1;
        }

        /// <summary>
        /// The index wraps modulo the number of positions, so with 4 positions, index 5 refers to
        /// slot 1. A -1 from GetRandomCarePackagePoint stays negative after the modulo and is not a
        /// valid list index.
        /// </summary>
        public void DropCarePackage(int pointIndex, CarePackages packageType, long time) =>
            carePackageData[pointIndex % definition.CarePackagePositions.Count].SetCarePackage(packageType, time);

        public void RemoveCarePackage(int pointIndex) =>
            carePackageData[pointIndex % definition.CarePackagePositions.Count].ClearCarePackage();
        #endregion

        public Int2 Size => definition.Size;

        // checks if the selected cell is a base cell
        public bool IsBaseCell(Int2 cell)
        {
            // Out-of-range cells return false instead of throwing, and GetTurret below returns
            // null for them.
            if (!GameMath.Between(0, definition.Size.X - 1, cell.X) ||
                !GameMath.Between(0, definition.Size.Y - 1, cell.Y))
                return false;

            return definition.Contents[cell.X, cell.Y] == MapDefinition.TileContents.Base;
        }

        // checks if the selected cell has a turret is on top of it
        public bool IsTurretPlaced(Int2 cell)
        {
            if (!GameMath.Between(0, definition.Size.X - 1, cell.X) ||
                !GameMath.Between(0, definition.Size.Y - 1, cell.Y))
                return false;

            return turretData[cell.X, cell.Y].HasTurret;
        }

        // retrieves the turret placed on the selected cell
        public Turret GetTurret(Int2 cell)
        {
            if (!GameMath.Between(0, definition.Size.X - 1, cell.X) ||
                !GameMath.Between(0, definition.Size.Y - 1, cell.Y))
                return null;

            return turretData[cell.X, cell.Y].Turret;
        }

        // checks if a care package is available on the selected cell
        public bool IsCarePackageAvailable(Int2 cell, out CarePackages carePackageType, out int cpIndex)
        {
            // The type is reported for a matching cell even when its slot is empty, in which case
            // it is the slot's last type, or the default if it was never set. cpIndex stays -1
            // when no position matches.
            carePackageType = CarePackages.Random;

            // search for care package
            cpIndex = -1;
            var cpCount = definition.CarePackagePositions.Count;
            for (int i = 0; i < cpCount; i++)
            {
                if (definition.CarePackagePositions[i] == cell)
                {
                    cpIndex = i;
                    carePackageType = carePackageData[i].CarePackageType;

                    return carePackageData[i].HasCarePackage;
                }
            }

            // didn't find a care package on the cell, returns false
            return false;
        }

        // checks if a care package is available
        public bool IsCarePackageAvailable(int cpIndex, out CarePackages carePackageType)
        {
            carePackageType = CarePackages.Random;
            carePackageType = carePackageData[cpIndex].CarePackageType;

            return carePackageData[cpIndex].HasCarePackage;
        }
    }
}
