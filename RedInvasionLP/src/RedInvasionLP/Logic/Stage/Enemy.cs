/*
 * Models an enemy that walks cell by cell along the map's walk directions, with health, timed
 * status effects and death. Init resets every per-life field, so one instance can be set up again.
 * Update moves it by the frame's step, possibly across several cells, until it reaches a base
 * cell. Freeze, EMP and uncovering are end times compared with the stage timer, so they expire
 * without any update. The stage is told of each event and removes the enemy once its death delay
 * has passed.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace RedInvasionLP.Logic.Stage
{
    /// <summary>
    /// An enemy that walks the road of the map from its spawn point to the base.
    /// </summary>
    class Enemy : ReusableEntity
    {
        #region Definitions

        /// <summary>
        /// Hard, FlyingArmored and FlyingHeavy count as armoured, and the three Flying kinds count
        /// as flying; ParseEnemyBehavior falls back to Standard.
        /// </summary>
        public enum EnemyBehavior
        {
            Standard,
            Fast,
            Bike,
            Civilian,
            Hard,
            FlyingLight,
            FlyingArmored,
            FlyingHeavy
        }

        /// <summary>
        /// GameGlobals derives the enemy's health, speed and money prize from these values.
        /// </summary>
        public struct EnemySpawnData
        {
            public int Level;
            public bool IsBoss;
            public bool IsStealth;
            public EnemyBehavior Behavior;
            public int ChildIndex;
        }

        /// <summary>
        /// Where and when (in seconds from now) the enemy will turn, and its speed after the turn.
        /// </summary>
        public struct DirectionChangeData
        {
            /// <summary>
            /// Stays float.MaxValue when GetNextDirectionChange finds no such turn.
            /// </summary>
            public float Time;
            public Vector2 Position;
            public Vector2 Speed;
        }

        #endregion

        #region Attributes

        private EnemySpawnData spawnData;
        private int health;
        private int maxHealth;
        private float speed;
        private Vector2 currentSpeed;
        /// <summary>
        /// The cell whose centre the enemy is walking toward; position reaches that centre before
        /// the enemy picks the next cell.
        /// </summary>
        private Int2 targetCell;
        private bool alive;
        private bool reachedBase;
        /// <summary>
        /// Stage time of death or of reaching the base; Update measures the removal delay from it.
        /// </summary>
        private long deathTime;
        /// <summary>
        /// End times in the stage timer's TotalTime units; each effect is on while TotalTime is
        /// below its end time.
        /// </summary>
        private long frozenEndTime;
        private long empEndTime;
        private long uncoveredEndTime;

        #endregion

        #region Properties

        public Stage Stage { get { return stage; } }

        public EnemySpawnData SpawnData { get { return spawnData; } }

        public bool IsBoss { get { return spawnData.IsBoss; } }

        public bool IsStealth { get { return spawnData.IsStealth; } }

        public bool IsFlying
        {
            get
            {
                return spawnData.Behavior == EnemyBehavior.FlyingLight || spawnData.Behavior == EnemyBehavior.FlyingArmored ||
                    spawnData.Behavior == EnemyBehavior.FlyingHeavy;
            }
        }

        private bool IsArmored
        {
            get
            {
                return spawnData.Behavior == EnemyBehavior.Hard || spawnData.Behavior == EnemyBehavior.FlyingArmored ||
                    spawnData.Behavior == EnemyBehavior.FlyingHeavy;
            }
        }

        public bool IsAlive { get { return alive; } }

        public bool IsFrozen { get { return alive && stage.Timer.TotalTime < frozenEndTime; } }

        public bool IsAffectedByEMP { get { return alive && stage.Timer.TotalTime < empEndTime; } }

        /// <summary>
        /// Ignores whether the enemy is alive; a non-stealth enemy is always visible.
        /// </summary>
        public bool IsVisible { get { return !IsStealth || stage.Timer.TotalTime < uncoveredEndTime; } }

        public int Health { get { return health; } }

        public int MaxHealth { get { return maxHealth; } }

        public long DeathTime { get { return deathTime; } }

        public Vector2 CurrentSpeed { get { return currentSpeed; } }

        public Int2 CurrentCell
        {
            // Rounding maps a position within half a cell of a centre to that cell: 1.4 cells
            // gives column 1, and 1.6 gives column 2.
            get { return new Int2((int)Math.Round(position.X / GameGlobals.CellSize), (int)Math.Round(position.Y / GameGlobals.CellSize)); }
        }

        /// <summary>
        /// The length of road left to the base.
        /// </summary>
        public float DistanceToBase
        {
            get
            {
                if (reachedBase)
                    return 0;
                // Straight distance to the target centre plus the map's cell count from there. If
                // the target is 5 cells from the base, an enemy 0.4 cells short of it has 5.4
                // cells of road left.
                return Vector2.Distance(position, targetCell * GameGlobals.CellSize) +
                    stage.Map.GetDistanceToBase(targetCell) * GameGlobals.CellSize;
            }
        }

        #endregion

        public Enemy(Stage stage)
            : base(stage)
        {
        }

        public void Init(Vector2 position, ref EnemySpawnData spawnData)
        {
            this.position = position;
            this.spawnData = spawnData;
            // Every enemy spawns at full health.
            maxHealth = health = GameGlobals.EnemyHealth(ref spawnData);
            speed = GameGlobals.EnemySpeed(ref spawnData);
            alive = true;
            reachedBase = false;
            deathTime = frozenEndTime = empEndTime = uncoveredEndTime = 0;
            // The first target is the neighbour in the spawn cell's walk direction, not the spawn
            // cell itself.
            targetCell = NextCell(CurrentCell);
            UpdateSpeed();
            Init();
        }

        #region Walking

        private Int2 NextCell(Int2 cell)
        {
            // If the direction vector is zero the result equals the cell, and callers treat that
            // as the end of the road.
            return cell + Map.GetDirectionVector(stage.Map.GetWalkDirection(cell), false);
        }

        private void UpdateSpeed()
        {
            float currentSpeedValue = speed;
            // EMP overrides freezing: speed is 0 during an EMP, and only otherwise does
            // FreezeFactor scale it.
            if (IsAffectedByEMP)
                currentSpeedValue = 0;
            else if (IsFrozen)
                currentSpeedValue *= GameGlobals.FreezeFactor;

            // The velocity always points at the target cell's centre.
            currentSpeed = GameMath.VectorSetLength(targetCell * GameGlobals.CellSize - position, currentSpeedValue);
        }

        public void Update()
        {
            if (!alive)
            {
                // A dead enemy stays until its delay passes; enemies that reached the base use a
                // different delay from killed ones.
                if (stage.Timer.TimeSince(deathTime) >= (reachedBase ? GameGlobals.EnemyReachedBaseTime : GameGlobals.EnemyDeadTime))
                    stage.RemoveEnemy(this);
                return;
            }

            // Refreshed first so that effects that began or ended since the last frame apply to
            // this step.
            UpdateSpeed();
            float step = currentSpeed.Length() * stage.Timer.LastIntervalSeconds;
            while (step > 0)
            {
                Vector2 target = targetCell * GameGlobals.CellSize;
                float distance = Vector2.Distance(position, target);
                // With a step of 3 and a distance of 5, the enemy moves 3/5 of the way and stops.
                if (distance > step)
                {
                    position += (target - position) * (step / distance);
                    break;
                }

                // Otherwise it snaps to the centre and carries the rest forward: a step of 7 over
                // a distance of 5 leaves 2 for the next cell, so one update can cross several
                // cells.
                position = target;
                step -= distance;
                if (stage.Map.IsBaseCell(targetCell))
                {
                    ReachBase();
                    return;
                }

                Int2 next = NextCell(targetCell);
                // At a dead end the enemy waits on the centre, and the leftover step is dropped.
                if (next == targetCell)
                    break;
                targetCell = next;
            }
            // Recomputed so CurrentSpeed points at the new target, which GetNextDirectionChange
            // reads.
            UpdateSpeed();
        }

        private void ReachBase()
        {
            alive = false;
            reachedBase = true;
            // deathTime also times the delay before an enemy that reached the base is removed.
            deathTime = stage.Timer.TotalTime;
            stage.EnemyReachedBase(this);
        }

        /// <summary>
        /// Follows the road ahead to the given turn (0 is the next one) the enemy will take at its current speed.
        /// </summary>
        public DirectionChangeData GetNextDirectionChange(int step)
        {
            DirectionChangeData data = new DirectionChangeData();
            // This result, current position with Time float.MaxValue, is returned while the enemy
            // is stopped.
            data.Time = float.MaxValue;
            data.Position = position;

            float speedValue = currentSpeed.Length();
            if (speedValue <= 0)
                return data;

            // Directions are compared exactly, so any difference from this heading counts as a
            // turn.
            Vector2 direction = currentSpeed / speedValue;
            Vector2 point = position;
            Int2 cell = targetCell;
            float time = 0;
            int changes = 0;

            // At most one pass per map cell, so the walk cannot run forever on a looping road.
            for (int i = 0; i < stage.Map.Size.X * stage.Map.Size.Y; i++)
            {
                // Time assumes the current speed holds for the whole way.
                time += Vector2.Distance(point, cell * GameGlobals.CellSize) / speedValue;
                point = cell * GameGlobals.CellSize;

                Int2 next = NextCell(cell);
                // The walk ends at a base cell or a dead end without a turn being found.
                if (stage.Map.IsBaseCell(cell) || next == cell)
                    break;

                Vector2 nextDirection = GameMath.VectorSetLength((next - cell) * 1f, 1);
                if (nextDirection != direction)
                {
                    // step counts turns. If the road runs right and then turns down, step 0
                    // returns that corner, with Speed pointing down at the same magnitude.
                    if (changes == step)
                    {
                        data.Time = time;
                        data.Position = point;
                        data.Speed = nextDirection * speedValue;
                        return data;
                    }
                    changes++;
                    direction = nextDirection;
                }
                cell = next;
            }

            // No such turn: the position is the last centre reached, and Time stays
            // float.MaxValue.
            data.Position = point;
            return data;
        }

        #endregion

        #region Damage

        /// <summary>
        /// Takes a turret's shot, weighed by what the turret does against this kind of enemy
        /// and raised by the amplifiers beside the turret.
        /// </summary>
        public DamageResult Damage(Turret turret, int damage, out int damageCaused)
        {
            // With FlyingDamage 0.5, ArmoredDamage 2, one amplifier and AmplifierDamageEffect
            // 0.25, a flying armoured enemy gets a factor of 0.5 × 2 × 1.25 = 1.25, so 40 damage
            // becomes 50.
            float factor = (IsFlying ? turret.FlyingDamage : 1) * (IsArmored ? turret.ArmoredDamage : turret.LightDamage) *
                (1 + GameGlobals.AmplifierDamageEffect * turret.AmplifierCount);
            // The cast truncates toward zero.
            return ApplyDamage((int)(damage * factor), out damageCaused);
        }

        /// <summary>
        /// Damage without a turret, and so without any factor; ApplyEMP uses it.
        /// </summary>
        public DamageResult Damage(int damage)
        {
            int damageCaused;
            return ApplyDamage(damage, out damageCaused);
        }

        private DamageResult ApplyDamage(int damage, out int damageCaused)
        {
            // Dead enemies take nothing, and damage is clamped to the remaining health: 50 damage
            // against 30 health causes 30.
            damageCaused = alive ? Math.Min(Math.Max(damage, 0), health) : 0;
            // Zero or negative damage raises no event.
            if (damageCaused <= 0)
                return DamageResult.Ignored;

            health -= damageCaused;
            // Notified before the death check, so a killing hit raises both EnemyDamaged and
            // EnemyDied.
            stage.EnemyDamaged(this);
            if (health > 0)
                return DamageResult.Hit;

            Die();
            return DamageResult.Killed;
        }

        private void Die()
        {
            alive = false;
            deathTime = stage.Timer.TotalTime;
            // The prize is paid once, because alive is already false and ApplyDamage causes
            // nothing afterwards.
            stage.Player.IncMoney(GameGlobals.EnemyMoneyPrize(ref spawnData));
            stage.EnemyDied(this);

            // Every solar plant in range receives resources, not only the nearest one.
            foreach (Turret turret in stage.Turrets)
            {
                if (turret.IsSolarPlant && Vector2.Distance(turret.Position, position) <= GameGlobals.SolarPlantRange * GameGlobals.CellSize)
                    turret.ReceiveResources(this, GameGlobals.SolarPlantResourceAmount);
            }
        }

        public DamageResult Freeze(Turret turret, int duration)
        {
            if (!alive)
                return DamageResult.Ignored;

            bool wasFrozen = IsFrozen;
            // Taking the maximum means a shorter freeze never cuts a longer one short. EnemyFrozen
            // fires only when the enemy was not already frozen.
            frozenEndTime = Math.Max(frozenEndTime, stage.Timer.TotalTime + duration);
            if (!wasFrozen)
                stage.EnemyFrozen(this);
            return DamageResult.Hit;
        }

        public void ApplyEMP()
        {
            if (!alive)
                return;

            // A new EMP replaces the end time rather than extending it. The damage is the fraction
            // times max health (0.2 of 300 gives 60), or the minimum if that is larger.
            empEndTime = stage.Timer.TotalTime + GameGlobals.CarePackageEMPDuration;
            Damage(Math.Max(GameGlobals.CarePackageEMPMinDamage, (int)(GameGlobals.CarePackageEMPDamagePercent * maxHealth)));
        }

        /// <summary>
        /// Makes a stealth enemy visible for the given milliseconds.
        /// </summary>
        public void Uncover(int duration)
        {
            if (!IsStealth || !alive)
                return;

            bool wasVisible = IsVisible;
            // Taking the maximum keeps the longer uncovering, and EnemyUncovered fires only when
            // the enemy was hidden.
            uncoveredEndTime = Math.Max(uncoveredEndTime, stage.Timer.TotalTime + duration);
            if (!wasVisible)
                stage.EnemyUncovered(this);
        }

        #endregion

        public static EnemyBehavior ParseEnemyBehavior(string text)
        {
            EnemyBehavior behavior;
            // Enum.TryParse is case-sensitive and also accepts numeric strings; anything else
            // becomes Standard.
            return Enum.TryParse(text, out behavior) ? behavior : EnemyBehavior.Standard;
        }

        public static string EnemyBehaviorText(EnemyBehavior behavior)
        {
            // The name round-trips through ParseEnemyBehavior.
            return behavior.ToString();
        }
    }
}
