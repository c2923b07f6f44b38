using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RedInvasionLP.Logic.Stage;
using Quasar.Global;

namespace RedInvasionLP.Logic.Stage
{
    class WaveManager
    {
        private Stage stage;
        private LevelDefinition levelDefinition;
        /// <summary>
        ///   Upcoming pending enemy spawns.
        ///   These do not really line up exactly perfectly with the waves.
        ///   They will start to raise and start to wrap up with their counts from one theoretical 'wave' to the next,
        ///   but spawns will overlap.
        /// </summary>
        private Queue<EnemySpawnInfo> pendingSpawns = new Queue<EnemySpawnInfo>(20);
        /// <summary>
        /// Temporary list to hold the level definition waves.
        /// </summary>
        private List<WaveDefinition> waves = new List<WaveDefinition>();
        /// <summary>
        /// Temporary list to hold the level's care package definitions.
        /// </summary>
        private List<CarePackageDefinition> carePackages = new List<CarePackageDefinition>();
        /// <summary>
        /// Total number of waves that have started so far.
        ///   (useful for determining when a bar is full, even if waves are long)
        /// </summary>
        private int waveCount;
        public Queue<EnemySpawnInfo> PendingSpawns { get { return pendingSpawns; } }

        public WaveManager(Stage stage)
        {
            this.stage = stage;
        }

        /// <summary>
        /// Initializes the wave manager with the level given.
        /// </summary>
        public void Initialize(LevelDefinition levelDefinition)
        {
            // Stored first because CreateRandomWave reads levelDefinition.Map.
            this.levelDefinition = levelDefinition;

            waves.Clear();
            carePackages.Clear();

            // Fixed levels copy waves and care packages into working lists that Update consumes,
            // leaving the definition intact. Random levels start with ten generated waves and no
            // care packages.
            if (!levelDefinition.RandomWaves)
            {
                foreach (var wave in levelDefinition.Waves)
                {
                    waves.Add(wave);
                }

                foreach (var cp in levelDefinition.CarePackages)
                {
                    carePackages.Add(cp);
                }
            }
            else
            {
                for (int i = 0; i < 10; i++)
                {
                    waves.Add(CreateRandomWave(i));
                }
            }

        }

        /// <summary>
        /// Total number of waves that have started so far.
        ///   (useful for determining when a bar is full, even if waves are long)
        /// </summary>
        public int CurrentWave{ get { return waveCount; } }

        /// <summary>
        /// Resets the wave manager count to zero. Does not reload level definition..
        /// </summary>
        public void Start()
        {
            waveCount = 0;
        }

        public List<WaveDefinition> Waves
        {
            get { return waves; }
        }

        public List<CarePackageDefinition> CarePackages
        {
            get { return carePackages; }
        }

        /// <summary>
        /// Gets whether all the spawns have commenced.
        ///   This is not the same as all enemies being dead., but is only useful
        ///   for refusing to send more waves a la Vanguard.
        /// </summary>
        public bool Finished
        {
            get
            {
                // Random levels never finish, since their waves are refilled without end.
                if (levelDefinition.RandomWaves)
                {
                    return false;
                }
                return (waves.Count == 0) && (pendingSpawns.Count == 0);
            }
        }

        /// <summary>
        /// The direct update method for the wave manager.
        ///   As the level definition's waves are stored in temporary lists,
        ///   this method should be called regularly to check for new waves to send,
        ///   or next enemies to spawn as the spawn times are reached.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < waves.Count; i++ )
            {
                WaveDefinition wd = waves[i];
                if (wd.Time <= stage.Timer.TotalTime)
                {
                    StartWave(wd);
                    // Stepping i back keeps the loop on the wave that shifted into the removed
                    // slot; a started wave is consumed.
                    waves.RemoveAt(i--);
                }

                if (levelDefinition.RandomWaves)
                {
                    while (waves.Count < 10)
                    {
                        // Keeps ten random waves queued. After wave n starts, waveCount is n+1 and
                        // nine remain, so the new wave gets index n+10. Waves added here are
                        // visited later in the same pass.
                        waves.Add(CreateRandomWave(waveCount + waves.Count));
                    }
                }
            }

            for (int i = 0; i < carePackages.Count; i++)
            {
                CarePackageDefinition cpd = carePackages[i];
                if (cpd.Time <= stage.Timer.TotalTime)
                {
                    DropCarePackage(cpd);
                    carePackages.RemoveAt(i--);
                }
            }

            
            // Walks the queue exactly once over its starting count. Due entries spawn; the rest go
            // back to the end in their original order.
            for (int i = pendingSpawns.Count; i > 0; i--)
            {              
                EnemySpawnInfo esi = pendingSpawns.Dequeue();
                if (esi.SpawnTime <= stage.Timer.TotalTime)
                {
                    Vector2 pos = levelDefinition.Map.SpawnPoints[esi.SpawnPointIndex].Position * GameGlobals.CellSize;
                    stage.SpawnEnemy(pos, ref esi.SpawnData);
                }
                else
                    pendingSpawns.Enqueue(esi);
            }
           
        }

        /// <summary>
        /// Starts the consequences of a wave, by adding enemies to the pending spawns queue
        ///   as per the definition (in terms of time and number).
        /// </summary>
        public void StartWave(WaveDefinition wd)
        {
            int spawnPointCount = wd.SpawnPoints.Count;

            Enemy.EnemySpawnData esd = GetNewSpawnData(wd);
            // Each row queues one enemy per listed spawn point, all at the same time, giving
            // EnemyCount × SpawnPoints.Count enemies.
            for (int i = 0, count = wd.EnemyCount; i < count; i++)
            {
                for (int j = 0; j < spawnPointCount; j++)
                {
                    EnemySpawnInfo esi = new EnemySpawnInfo();
                    int index = wd.SpawnPoints[j];
                    //Spawn point index cannot exceed normal spawn point count.
                    index = index % levelDefinition.Map.SpawnPoints.Count;
                    // For example, index 5 on a map with 3 spawn points becomes 2.
                    esi.SpawnPointIndex = index;
                    
                    // Rows are spaced by the time an enemy takes to cover EnemySpawnDistance,
                    // times 1000. Distance 2 at speed 4 gives 0.5, so rows land at +0, +500 and
                    // +1000.
                    float spawnDistance = GameGlobals.EnemySpawnDistance / GameGlobals.EnemySpeed(ref esd);

                    esi.SpawnTime = stage.Timer.TotalTime + (long)(i * spawnDistance * 1000);

                    esi.SpawnData = esd;

                    pendingSpawns.Enqueue(esi);

                }
            }

            // Counted even when the wave lists no spawn points and queues nothing.
            waveCount++;
        }

        /// <summary>
        /// Drops the care package of the definition at a random care package point of the map, if one is available.
        /// </summary>
        public void DropCarePackage(CarePackageDefinition cpd)
        {
            int index = stage.Map.GetRandomCarePackagePoint();
            // A negative index means no point is available, so the package is skipped; Update
            // still removes its definition.
            if (index >= 0)
            {
                CarePackages type = cpd.CarePackageType;

                stage.DropCarePackage(index, type);
            }
        }
        //Temporary list for random waves.
        List<int> tempSpawnPointIndices = new List<int>();
        public WaveDefinition CreateRandomWave(int waveIndex)
        {
            int spawnPointCount = GameMath.Random.Next(1, 4);

            // Wave 0 uses one spawn point and wave 1 at most two.
            spawnPointCount = Math.Min(waveIndex + 1, spawnPointCount);

            WaveDefinition wd = new WaveDefinition();


            // Indices 9, 19, 29 and so on are boss waves of one enemy; indices 4, 14, 24 and so on
            // are stealth waves.
            bool isBossWave = waveIndex % 10 == 9;
            int enemyCount = 1;
            if (!isBossWave)
            {
                enemyCount = 10 + 5 * GameMath.Random.Next(3);
            }

            bool isStealth = waveIndex % 10 == 4;
            wd.SetIsStealth(isStealth);
            wd.SetIsBoss(isBossWave);
            wd.SetEnemyCount(enemyCount);
            tempSpawnPointIndices.Clear();
            for (int i = 0; i < levelDefinition.Map.SpawnPoints.Count; i++)
            {
                tempSpawnPointIndices.Add(i);
            }
            GameMath.Random.Pick(tempSpawnPointIndices, spawnPointCount);

            for (int i = 0; i < tempSpawnPointIndices.Count; i++)
            {
                wd.AddSpawnPoint(tempSpawnPointIndices[i]);
            }
            wd.SetEnemyLevel(waveIndex);
            // This is an absolute stage time, so wave 0 starts at 7500 and each later wave
            // RandomWaveInterval after the one before.
            wd.SetTime(GameGlobals.RandomWaveInterval * waveIndex + 7500);

            //Determine enemy type
            wd.SetEnemyType(GetRandomEnemyType(waveIndex));

            return wd;
        }

        List<KeyValuePair<float, Enemy.EnemyBehavior>> behaviorWeights = new List<KeyValuePair<float,Enemy.EnemyBehavior>>();
        /// <summary>
        /// if chosen, return a weighted random enemy type.
        /// </summary>
        private Enemy.EnemyBehavior GetRandomEnemyType(int waveIndex)
        {
            behaviorWeights.Clear();

            // Standard starts at weight 3. The other types weigh 0 until waves 1, 3, 5 and 9, then
            // grow by 0.25 per wave. At wave 10: Standard 4.5, FlyingLight 2.5, Fast, Bike and
            // Civilian 2 each, Hard 1.5, FlyingHeavy 0.5, out of 15.
            behaviorWeights.Add(new KeyValuePair<float, Enemy.EnemyBehavior>(3 + waveIndex * 0.15f, Enemy.EnemyBehavior.Standard));
            behaviorWeights.Add(new KeyValuePair<float, Enemy.EnemyBehavior>(Math.Max(0, waveIndex * 0.25f), Enemy.EnemyBehavior.FlyingLight));
            behaviorWeights.Add(new KeyValuePair<float, Enemy.EnemyBehavior>(Math.Max(0, (waveIndex-2) * 0.25f), Enemy.EnemyBehavior.Fast));
            behaviorWeights.Add(new KeyValuePair<float, Enemy.EnemyBehavior>(Math.Max(0, (waveIndex - 2) * 0.25f), Enemy.EnemyBehavior.Bike));
            // Civilians are never targeted by turrets.
            behaviorWeights.Add(new KeyValuePair<float, Enemy.EnemyBehavior>(Math.Max(0, (waveIndex - 2) * 0.25f), Enemy.EnemyBehavior.Civilian));
            behaviorWeights.Add(new KeyValuePair<float, Enemy.EnemyBehavior>(Math.Max(0, (waveIndex - 4) * 0.25f), Enemy.EnemyBehavior.Hard));
            behaviorWeights.Add(new KeyValuePair<float, Enemy.EnemyBehavior>(Math.Max(0, (waveIndex - 8) * 0.25f), Enemy.EnemyBehavior.FlyingHeavy));

            return GameMath.Random.RandomSelect(behaviorWeights);
        }

        /// <summary>
        /// Clones and changes the properties of the wave definition into a spawn data structure.
        /// </summary>
        private Enemy.EnemySpawnData GetNewSpawnData(WaveDefinition wd)
        {
            // Each wave yields one spawn data, copied into every enemy it queues.
            return new Enemy.EnemySpawnData { Level = wd.EnemyLevel, IsBoss = wd.IsBoss, IsStealth = wd.IsStealth, Behavior = wd.EnemyType, ChildIndex = 0 };
        }

        /// <summary>
        /// Structure detailing information about a future spawn of an enemy.
        /// </summary>
        public struct EnemySpawnInfo
        {

            public long SpawnTime;
            public int SpawnPointIndex;
            public Enemy.EnemySpawnData SpawnData;
        }
    }
}
