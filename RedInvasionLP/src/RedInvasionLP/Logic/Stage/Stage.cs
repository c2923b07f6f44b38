/*
 * Runs one level. It keeps pooled lists of enemies, turrets and bullets, the map, the player, a
 * wave manager, a spatial hash and a scaled timer. The calls must come in order: LoadLevel builds
 * the map and places the level's turrets, and SetPlayer must run before play, since UpdateElements
 * calls player.Update. StartGame only raises the briefing. MessageAccepted starts the timer and
 * the waves. After that, each Update advances the timer, updates the entities in Playing or
 * Ending, and ends the level END_TIME after a win or loss. Entities call back into the stage,
 * which raises events for listeners and defers most removals until RemovePendingEntities flushes
 * them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Logic;
using Quasar.Global;

namespace RedInvasionLP.Logic.Stage
{
    /// <summary>
    /// The stage is also the ICreator for all three entity types. It hands itself to each pooled
    /// list so the list can build new entities bound to this stage.
    /// </summary>
    class Stage : IStage, IDisposable, ICreator<Enemy>, ICreator<Turret>, ICreator<Bullet>
    {
        #region Events
        /// <summary>
        /// Each event is raised through a null check, so having no subscribers is allowed. The
        /// stage state never depends on whether anyone listens.
        /// </summary>
        public event Action<Stage> OnGameFinished;
        public event Action<Enemy> OnEnemySpawn;
        public event Action<Enemy> OnEnemyRemoved;
        public event Action<Enemy> OnEnemyDamaged;
        public event Action<Enemy> OnEnemyUncovered;
        public event Action<Enemy> OnEnemyReachedBase;
        public event Action<Turret> OnTurretSpawn;
        public event Action<Turret> OnTurretRemoved;
        public event Action<Turret> OnTurretShot;
        public event Action<Turret> OnTurretHarvest;
        public event Action<Bullet> OnBulletSpawn;
        public event Action<Bullet> OnBulletRemoved;
        public event Action<Enemy> OnEnemyDie;
        public event Action<Enemy> OnEnemyFrozen;
        /// <summary>
        /// Carries the cell where the action happened and the money amount passed by the caller.
        /// </summary>
        public event Action<Int2, int> OnActionPerformed;
        public event Action<Turret, Enemy> OnTurretReceiveResources;
        public event Action<Int2, CarePackages> OnDropCarePackage;
        public event Action<Int2, CarePackages> OnCarePackagePick;
        public event Action<Int2> OnAirStrikeHit;
        public event Action<Int2> OnBombardmentHit;
        public event Action<Int2> OnEMPHit;
        public event Action<Int2> OnCarePackageExperience;
        public event Action<Turret> OnTurretLevelUp;
        public event Action<Turret> OnTurretUpgraded;
        public event Action<Turret> OnTurretNotUpgraded;
        public event Action<Turret, Enemy> OnInstantHit;
        public event Action<Bullet, Enemy> OnBulletHit;
        public event Action OnShowBriefing;
        #endregion

        #region Fields
        /// <summary>
        /// Moves through ShowingMessage, Playing, Paused, Ending and Finished. Update picks its
        /// work from this value.
        /// </summary>
        StageState state;
        Player player;
        Map map;
        /// <summary>
        /// Entities are taken with FetchAndAdd. They are dropped either later (RemoveLater, flushed
        /// by RemovePending) or at once (RemoveNow). The OnItemRemoved handlers wired in the
        /// constructor react to each removal.
        /// </summary>
        LazyPooledReusableEntityList<Enemy> enemies;
        LazyPooledReusableEntityList<Turret> turrets;
        LazyPooledReusableEntityList<Bullet> bullets;
        /// <summary>
        /// Serves the radius queries used by the bombardment, EMP and air strike. It is refreshed
        /// at the end of each UpdateElements.
        /// </summary>
        EntityHash entityHash;
        WaveManager waveManager;
        LevelDefinition levelDefinition;
        #endregion

        #region Properties
        /// <summary>
        /// Length of the Ending phase, measured with Timer.TimeSince against stageEndTime.
        /// </summary>
        public const int END_TIME = 5000;

        public StageState StageState { get { return state; } }
        /// <summary>
        /// True only in Playing. During Ending the entities still update, but this returns false.
        /// </summary>
        public bool IsInPlayableState { get { return state == StageState.Playing; } }
        public Timer Timer { get { return stageTimer; } }
        public Player Player { get { return player; } }
        public Map Map { get { return map; } }
        public float TimeScale { get { return timeScale; } }
        public List<Turret> Turrets { get { return turrets; } }
        public List<Enemy> Enemies { get { return enemies; } }
        public List<Bullet> Bullets { get { return bullets; } }

        public EntityHash EntityHash { get { return entityHash; } }
        public WaveManager WaveManager { get { return waveManager; } }
        public LevelDefinition LevelDefinition { get { return levelDefinition; } }
        public bool WonLevel { get { return wonLevel; } }
        #endregion

        #region Methods
        public void TurretShoot(Turret t)
        {
            if (OnTurretShot != null)
            {
                OnTurretShot(t);
            }
        }
        public void TurretHarvest(Turret t)
        {
            if (OnTurretHarvest != null)
            {
                OnTurretHarvest(t);
            }
        }
        /// <summary>
        /// With instant false, only the target changes. Update then moves timeScale toward it a
        /// step per frame through GameMath.Damping.
        /// </summary>
        public void SetTimescale(float value, bool instant)
        {
            if (instant)
            {
                desiredTimescale = timeScale = value;
            }
            else
            {
                desiredTimescale = value;
            }
        }
        #endregion

        /// <summary>
        /// Creates no map or player. LoadLevel and SetPlayer must run before Update reaches
        /// UpdateElements.
        /// </summary>
        public Stage()
        {
                        
            enemies = new LazyPooledReusableEntityList<Enemy>(this, 20);
            enemies.OnItemRemoved += enemies_OnItemRemoved;
                       
            turrets = new LazyPooledReusableEntityList<Turret>(this, 20);
            turrets.OnItemRemoved += turrets_OnItemRemoved;

            bullets = new LazyPooledReusableEntityList<Bullet>(this, 20);
            bullets.OnItemRemoved += bullets_OnItemRemoved;

            waveManager = new WaveManager(this);

            entityHash = new EntityHash(this);
        }

        /// <summary>
        /// The event fires before Release, so listeners can still read the enemy's state. Of the
        /// three removal handlers, only this one calls Release.
        /// </summary>
        void enemies_OnItemRemoved(Enemy obj)
        {
            if (OnEnemyRemoved != null)
            {
                OnEnemyRemoved(obj);
            }
            obj.Release();
        }

        void bullets_OnItemRemoved(Bullet obj)
        {
            if (OnBulletRemoved != null)
            {
                OnBulletRemoved(obj);
            }
        }

        void turrets_OnItemRemoved(Turret obj)
        {
            if (OnTurretRemoved != null)
            {
                OnTurretRemoved(obj);
            }
        }

        /// <summary>
        /// The map must exist before the loop, because PlaceTurret writes into it and looks up
        /// neighbouring amplifiers. Predefined turrets are placed with isFixed true, and each one
        /// raises OnTurretSpawn to the listeners already attached.
        /// </summary>
        public void LoadLevel(LevelDefinition levelDefinition)
        {
            
            this.levelDefinition = levelDefinition;
            map = new Map(levelDefinition.Map);

            waveManager.Initialize(levelDefinition);

            foreach (var turretDef in levelDefinition.Map.Turrets)
            {
                PlaceTurret(turretDef.Position, turretDef.TurretType, true);
            }                        
        }

        public void SetPlayer(PlayerIndex playerIndex)
        {
            player = new Player(this, playerIndex);
        }

        /// <summary>
        /// Does not start the clock. The stage waits in ShowingMessage, where Update does no entity
        /// work, until MessageAccepted.
        /// </summary>
        public void StartGame()
        {
            ShowBriefing();
        }

        /// <summary>
        /// Reset followed by Resume makes stage time start from zero when play begins, not when the
        /// stage was built.
        /// </summary>
        void _StartGame()
        {
            stageTimer.Reset();
            stageTimer.Resume();
            state = StageState.Playing;
            waveManager.Start();
        }

        void ShowBriefing()
        {
            if (OnShowBriefing != null)
            {
                OnShowBriefing();
            }
            state = StageState.ShowingMessage;
        }

        /// <summary>
        /// Has no state check, so each call resets the timer and calls waveManager.Start again.
        /// </summary>
        public void MessageAccepted()
        {
            _StartGame();
        }

        public void EnemyDamaged(Enemy enemy)
        {
            if (OnEnemyDamaged != null)
            {
                OnEnemyDamaged(enemy);
            }
        }

        /// <summary>
        /// Only Playing can pause. A call during Ending or ShowingMessage does nothing, and Resume
        /// only undoes a pause.
        /// </summary>
        public void Pause()
        {
            if (state == StageState.Playing)
            {
                stageTimer.Pause();
                state = StageState.Paused;
            }
        }

        public void Resume()
        {
            if (state == StageState.Paused)
            {
                stageTimer.Resume();
                state = StageState.Playing;
            }
        }

        public bool IsPaused
        {
            get { return state == StageState.Paused; }
        }

        public bool IsFinished
        {
            get { return state == StageState.Finished; }
        }

        Timer stageTimer = new Timer();
        float timeScale = 1f;
        float desiredTimescale = 1f;
        /// <summary>
        /// Each call advances the timer by a fixed 0.035 scaled by timeScale, whatever the real
        /// frame time. The first flush of pending removals runs in every state, including Paused
        /// and Finished, before the switch returns.
        /// </summary>
        public void Update()
        {
            // When SetTimescale asked for a gradual change, the scale moves toward
            // desiredTimescale here, a little on each call.
            timeScale = GameMath.Damping(timeScale, desiredTimescale, 0.92f);
            stageTimer.TimeScale = timeScale;
            stageTimer.Clock(0.035f);
            RemovePendingEntities();

            switch (StageState)
            {                
                case StageState.Playing:
                    UpdateElements();
                    break;
                case StageState.Ending:
                    UpdateElements();
                    // Only Ending checks the end delay. Because WinGame and LoseGame set
                    // stageEndTime, the delay counts from the moment the outcome was decided.
                    if (Timer.TimeSince(stageEndTime) >= END_TIME) FinishStage();
                    break;
                case StageState.Finished:
                case StageState.Paused:
                case StageState.ShowingMessage:
                    return;                
            }        
        }

        /// <summary>
        /// Player, enemies, turrets and bullets update in that order. Removals they request go
        /// through RemoveLater, so none of these foreach loops sees its list change. The flush runs
        /// before entityHash.Update, and the win check comes last.
        /// </summary>
        void UpdateElements()
        {
            player.Update();
            foreach (var enemy in enemies)
            {
                enemy.Update();
            }

            foreach (var turret in turrets)
            {
                turret.Update();
            }

            foreach (var bullet in bullets)
            {
                bullet.Update();
            }

            if (airStrikeGoingOn)
            {
                // Progress is the number of tiles the sweep should have reached. For example, an
                // interval of 100 and an elapsed time of 350 give 3. If the last progress was 1,
                // the loop hits index 1 and 2 along the target's row and along its column.
                int progress = (int)(stageTimer.TimeSince(airStrikeTime) / GameGlobals.CarePackageAirStrikeTileInterval);
                // The cap keeps the loop within the larger map dimension as given by Int2MaxValue.
                progress = Math.Min(progress, map.Definition.Size.Int2MaxValue());
                for (int i = airStrikeProgress; i < progress; i++)
                {
                    // A non-square map has a shorter side. These bounds checks stop hits past its
                    // width or height while the loop runs to the larger one.
                    if (map.Definition.Size.X > i) AirStrikeHit(new Int2(i, airStrikeTarget.Y));
                    if (map.Definition.Size.Y > i) AirStrikeHit(new Int2(airStrikeTarget.X, i));
                }
                airStrikeProgress = progress;
                // The sweep ends once progress reaches the larger dimension. Until then, later
                // frames continue from airStrikeProgress.
                if (airStrikeProgress >= map.Definition.Size.Int2MaxValue()) airStrikeGoingOn = false;
            }

            waveManager.Update();

            RemovePendingEntities();

            entityHash.Update();

            if (state == StageState.Playing)
            {
                CheckFinished();
            }
        }

        /// <summary>
        /// Counts IsAlive entries rather than the list length, so enemies still waiting in the list
        /// do not block a win.
        /// </summary>
        public int AliveEnemies
        {
            get
            {
                int count = 0;
                foreach (var enemy in enemies)
                {
                    if (enemy.IsAlive) count++;
                }
                return count;
            }
        }

        /// <summary>
        /// A win needs both the waves to be finished and no enemy alive. UpdateElements calls this
        /// only while Playing, so WinGame is not repeated during Ending.
        /// </summary>
        void CheckFinished()
        {
            if (waveManager.Finished)
            {
                if (AliveEnemies == 0)
                {
                    WinGame();
                }
            }
        }

        public void ActionPerformed(Int2 cell, int money)
        {
            if (OnActionPerformed != null)
            {
                OnActionPerformed(cell, money);
            }
        }

        /// <summary>
        /// The map gets the raw index, but the event position wraps it by the count of positions.
        /// With 5 positions, index 7 gives position 2. A map with no positions would throw
        /// DivideByZeroException here.
        /// </summary>
        public void DropCarePackage(int pointIndex, CarePackages packageType)
        {
            map.DropCarePackage(pointIndex, packageType, stageTimer.TotalTime);
            var position = map.Definition.CarePackagePositions[pointIndex % map.Definition.CarePackagePositions.Count];
            if (OnDropCarePackage != null)
            {
                OnDropCarePackage(position, packageType);
            }
        }

        /// <summary>
        /// Uses the same wrapping as DropCarePackage, so a package is reported at the position it
        /// was dropped at.
        /// </summary>
        public void CarePackagePicked(int cpIndex, CarePackages carePackageType)
        {
            map.RemoveCarePackage(cpIndex);
            var position = map.Definition.CarePackagePositions[cpIndex % map.Definition.CarePackagePositions.Count];
            if (OnCarePackagePick != null)
            {
                OnCarePackagePick(position, carePackageType);
            }
        }

        /// <summary>
        /// Air strike sweep state. The timer and the target set the sweep's start and its row and
        /// column, and airStrikeProgress marks how far UpdateElements has hit so far.
        /// </summary>
        bool airStrikeGoingOn;
        long airStrikeTime;
        int airStrikeProgress;
        Int2 airStrikeTarget;
        /// <summary>
        /// Resets the progress, so a strike called while another is running restarts the sweep from
        /// index 0 on the new target.
        /// </summary>
        public void CallAirStrike(Int2 cell)
        {
            airStrikeTarget = cell;
            airStrikeGoingOn = true;
            airStrikeTime = stageTimer.TotalTime;
            airStrikeProgress = 0;
        }

        /// <summary>
        /// A scratch list shared by CallBombardment, CallEMP and AirStrikeHit. Each of them passes
        /// it to GetNearEntities before reading it.
        /// </summary>
        List<Enemy> tempEnemyList = new List<Enemy>();
        public void CallBombardment(Int2 cell)
        {
            // The cell is scaled by CellSize to turn it into the world position the hash works in.
            entityHash.GetNearEntities<Enemy>(tempEnemyList, cell * GameGlobals.CellSize, GameGlobals.CarePackageBombardmentRadius);
            foreach (var enemy in tempEnemyList)
            {
                if (!enemy.IsFlying)
                {
                    // The damage is a share of MaxHealth, truncated, with a floor. With a share of
                    // 0.3 and MaxHealth 250 the result is 75. If the minimum is 100, 100 is dealt
                    // instead.
                    var damage = Math.Max(GameGlobals.CarePackageBombardmentMinDamage, (int)(GameGlobals.CarePackageBombardmentDamagePercent * enemy.MaxHealth));
                    enemy.Damage(damage);
                }
            }
            if (OnBombardmentHit != null)
            {
                OnBombardmentHit(cell);
            }
        }

        public void EnemyUncovered(Enemy enemy)
        {
            if (OnEnemyUncovered != null) OnEnemyUncovered(enemy);
        }

        public void EnemyFrozen(Enemy enemy)
        {
            if (OnEnemyFrozen != null) OnEnemyFrozen(enemy);
        }

        public void CallEMP(Int2 cell)
        {
            entityHash.GetNearEntities<Enemy>(tempEnemyList, cell * GameGlobals.CellSize, GameGlobals.CarePackageEMPRadius);
            foreach (var enemy in tempEnemyList)
            {
                enemy.ApplyEMP();
            }
            if (OnEMPHit != null)
            {
                OnEMPHit(cell);
            }
        }

        /// <summary>
        /// Checks every turret by straight-line distance rather than using the hash. Each turret
        /// whose Position lies within the radius of the cell's world position gets one free
        /// upgrade.
        /// </summary>
        public void CallExperience(Int2 cell)
        {
            foreach (var turret in turrets)
            {
                var distance = Vector2.Distance(turret.Position, cell * GameGlobals.CellSize);
                if (distance <= GameGlobals.CarePackageExperienceRadius)
                {
                    turret.ApplyFreeUpgrade();
                }
            }
            if (OnCarePackageExperience != null) OnCarePackageExperience(cell);
        }

        void AirStrikeHit(Int2 cell)
        {
            // The small radius query only gathers candidates. The CurrentCell check below limits
            // the hits to ground enemies standing in exactly this cell.
            entityHash.GetNearEntities<Enemy>(tempEnemyList, cell * GameGlobals.CellSize, 15);
            foreach (var enemy in tempEnemyList)
            {
                if (enemy.CurrentCell != cell ||
                    enemy.IsFlying) continue;
                var damage = Math.Max(GameGlobals.CarePackageAirStrikeMinDamage, (int)(GameGlobals.CarePackageAirStrikeDamagePercent * enemy.MaxHealth));
                enemy.Damage(damage);
            }
            // Cleared after use, so the list holds no enemy references between calls.
            tempEnemyList.Clear();
            if (OnAirStrikeHit != null)
            {
                OnAirStrikeHit(cell);
            }
        }

        /// <summary>
        /// Active while stage time is before spyPlaneEndTime. A new spy plane moves the end time
        /// rather than adding to it.
        /// </summary>
        public bool IsSpyPlaneActive { get { return Timer.TotalTime < spyPlaneEndTime; } }
        long spyPlaneEndTime;
        /// <summary>
        /// Uncovers the stealth enemies alive now for the full duration. SpawnEnemy covers stealth
        /// enemies that arrive later.
        /// </summary>
        public void CarePackageSpyPlane()
        {
            spyPlaneEndTime = stageTimer.TotalTime + GameGlobals.CarePackageSpyPlaneDuration;
            foreach (var enemy in enemies)
            {
                if (!enemy.IsStealth) continue;
                enemy.Uncover(GameGlobals.CarePackageSpyPlaneDuration);
            }
        }

        public void SpawnEnemy(Vector2 position, ref Enemy.EnemySpawnData spawnData)
        {

            // The instance may be a reused pooled enemy, so Init must fully reset it before
            // listeners see it.
            var enemy = enemies.FetchAndAdd();
            enemy.Init(position, ref spawnData);
            if (OnEnemySpawn != null)
            {
                OnEnemySpawn(enemy);
            }
            // A stealth enemy spawned while the plane is active is uncovered only for the time
            // left. With an end time of 12000 and a current time of 9000, that is 3000.
            if (enemy.IsStealth && spyPlaneEndTime > stageTimer.TotalTime)
            {
                enemy.Uncover((int)(spyPlaneEndTime - stageTimer.TotalTime));
            }
        }

        public DamageResult FreezeEnemy(Turret turret, Enemy enemy, int freezeDuration)
        {
            var res = enemy.Freeze(turret, freezeDuration);
            return res;
        }

        /// <summary>
        /// The damage is applied before OnBulletHit, so listeners see the enemy's health after the
        /// hit.
        /// </summary>
        public DamageResult BulletHit(Bullet bullet, Enemy enemy, int damage, out int damageCaused)
        {
            var res = enemy.Damage(bullet.Turret, damage, out damageCaused);
            if (OnBulletHit != null)
            {
                OnBulletHit(bullet, enemy);
            }
            return res;
        }

        /// <summary>
        /// Deferred: the bullet stays in the list until the next RemovePendingEntities, which
        /// raises OnBulletRemoved.
        /// </summary>
        public void RemoveBullet(Bullet bullet)
        {
            bullets.RemoveLater(bullet);
        }

        /// <summary>
        /// The turret is registered in the map before the amplifier logic, because both paths below
        /// read neighbours through map.GetTurret.
        /// </summary>
        public void PlaceTurret(Int2 cell, Turret.TurretTypes turretType, bool isFixed)
        {
            var turret = turrets.FetchAndAdd();
            turret.Init(cell, turretType, isFixed);
            map.PlaceTurret(cell, turret);
            
            // A new amplifier raises the count of up to four orthogonal neighbours. Any other
            // turret counts the amplifiers already next to it, so each adjacency is counted once
            // from whichever side arrives second.
            if (turret.TurretType == Turret.TurretTypes.Amplifier)
            {
                AmplifierPlaced(cell);                
            }
            else
            {
                CheckAmplifiers(turret);
            }

            if (OnTurretSpawn != null)
            {
                OnTurretSpawn(turret);
            }
        }

        /// <summary>
        /// Empty neighbour cells are skipped by IncTurretAmplifiers. A turret with amplifiers on
        /// two sides gets two increments.
        /// </summary>
        void AmplifierPlaced(Int2 cell)
        {
            IncTurretAmplifiers(cell - Int2.UnitX);
            IncTurretAmplifiers(cell + Int2.UnitX);
            IncTurretAmplifiers(cell + Int2.UnitY);
            IncTurretAmplifiers(cell - Int2.UnitY);
        }

        /// <summary>
        /// Mirrors AmplifierPlaced over the same four cells, so each increment it made is undone.
        /// </summary>
        void AmplifierRemoved(Int2 cell)
        {
            DecTurretAmplifiers(cell - Int2.UnitX);
            DecTurretAmplifiers(cell + Int2.UnitX);
            DecTurretAmplifiers(cell + Int2.UnitY);
            DecTurretAmplifiers(cell - Int2.UnitY);
        }

        void CheckAmplifiers(Turret turret)
        {
            if (CheckAmplifier(turret.Cell - Int2.UnitX)) turret.IncAmplifiers();
            if (CheckAmplifier(turret.Cell + Int2.UnitX)) turret.IncAmplifiers();
            if (CheckAmplifier(turret.Cell - Int2.UnitY)) turret.IncAmplifiers();
            if (CheckAmplifier(turret.Cell + Int2.UnitY)) turret.IncAmplifiers();
        }

        bool CheckAmplifier(Int2 cell)
        {
            Turret t = map.GetTurret(cell);
            return t != null && t.TurretType == Turret.TurretTypes.Amplifier;            
        }

        void IncTurretAmplifiers(Int2 cell)
        {
            var turret = map.GetTurret(cell);
            if (turret != null) turret.IncAmplifiers();
        }

        void DecTurretAmplifiers(Int2 cell)
        {
            var turret = map.GetTurret(cell);
            if (turret != null) turret.DecAmplifiers();
        }

        /// <summary>
        /// Uses RemoveNow, not RemoveLater: the turret leaves the list and the map in this call.
        /// Neighbours lose the boost before the amplifier's cell is cleared. Selling a normal
        /// turret needs no neighbour update, because its amplifier count lives only on that turret.
        /// </summary>
        public void SellTurret(Turret turret)
        {
            if (turret.TurretType == Turret.TurretTypes.Amplifier)
            {
                AmplifierRemoved(turret.Cell);
            }
            turrets.RemoveNow(turret);
            map.RemoveTurret(turret.Cell);            
        }

        public void SpawnBullet(Turret turret, Enemy target)
        {
            var bullet = bullets.FetchAndAdd();
            bullet.Init(turret, target);
            if (OnBulletSpawn != null)
            {
                OnBulletSpawn(bullet);
            }
        }

        public DamageResult InstantHit(Turret turret, Enemy target, int damage, out int damageCaused)
        {
            var res = target.Damage(turret, damage, out damageCaused);
            if (OnInstantHit != null)
            {
                OnInstantHit(turret, target);
            }
            return res;
        }

        /// <summary>
        /// Civilians that reach the base give money and raise no event. Any other enemy costs
        /// lives: BossLives for a boss, otherwise 1.
        /// </summary>
        public void EnemyReachedBase(Enemy enemy)
        {            
            if (enemy.SpawnData.Behavior == Enemy.EnemyBehavior.Civilian)
            {
                player.IncMoney(GameGlobals.CivilianExtraMoney);
            }
            else
            {
                player.LoseLives(enemy.IsBoss ? GameGlobals.BossLives : 1);
                if (OnEnemyReachedBase != null)
                {
                    OnEnemyReachedBase(enemy);
                }
            }            
        }

        public void TurretLevelUp(Turret turret)
        {
            if (OnTurretLevelUp != null) OnTurretLevelUp(turret);
        }

        public void TurretUpgraded(Turret turret)
        {
            if (OnTurretUpgraded != null) OnTurretUpgraded(turret);
        }

        public void TurretNotUpgraded(Turret turret)
        {
            if (OnTurretNotUpgraded != null) OnTurretNotUpgraded(turret);
        }

        public void TurretReceivedResources(Turret turret, Enemy enemy)
        {
            if (OnTurretReceiveResources != null)
            {
                OnTurretReceiveResources(turret, enemy);
            }
        }

        public void EnemyDied(Enemy enemy)
        {
            if (OnEnemyDie != null) OnEnemyDie(enemy);
        }

        long stageEndTime;
        bool wonLevel;
        /// <summary>
        /// The guard keeps a second loss during Ending from resetting stageEndTime and so extending
        /// the end delay.
        /// </summary>
        public void LoseGame()
        {
            if (state == StageState.Ending) return;
            wonLevel = false;
            state = StageState.Ending;
            stageEndTime = Timer.TotalTime;
            // The end phase always runs at normal speed, whatever scale was active.
            desiredTimescale = timeScale = 1f;
        }

        /// <summary>
        /// Has no Ending guard. It is reached through CheckFinished, which runs only while Playing.
        /// </summary>
        public void WinGame()
        {
            wonLevel = true;
            state = StageState.Ending;
            stageEndTime = Timer.TotalTime;
            desiredTimescale = timeScale = 1f;
        }

        public void RemoveEnemy(Enemy enemy)
        {
            enemies.RemoveLater(enemy);
        }

        void RemovePendingEntities()
        {
            enemies.RemovePending();
            turrets.RemovePending();
            bullets.RemovePending();
        }

        /// <summary>
        /// Returns a new vector with the same components, so stage and world positions are
        /// currently identical.
        /// </summary>
        public static Vector3 WorldPosition(Vector3 stagePosition)
        {
            return new Vector3(
                stagePosition.X, stagePosition.Y, stagePosition.Z);
        }
        
        /// <summary>
        /// After this, Update returns early in every call, after its first flush of pending
        /// removals.
        /// </summary>
        public void FinishStage()
        {
            state = StageState.Finished;
            if (OnGameFinished != null)
            {
                OnGameFinished(this);
            }
        }
        #region disposing
        ~Stage()
        {
            Dispose();
        }

        /// <summary>
        /// Flushes deferred removals first, so their events and enemy Release still run. The timer
        /// is then dropped, and Timer returns null from then on.
        /// </summary>
        public void Dispose()
        {
            RemovePendingEntities();
            stageTimer = null;
            state = StageState.Finished;
        }
        #endregion

        
        /// <summary>
        /// Each Create builds a fresh entity bound to this stage. The pooled lists receive the
        /// stage as their creator through the constructor.
        /// </summary>
        Enemy ICreator<Enemy>.Create()
        {
            return new Enemy(this);
        }

        Turret ICreator<Turret>.Create()
        {
            return new Turret(this);
        }

        Bullet ICreator<Bullet>.Create()
        {
            return new Bullet(this);
        }
    }
}
