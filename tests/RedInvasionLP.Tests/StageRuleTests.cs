/*
 * Checks stage rules by calling Stage directly on a level loaded by StageDriver: damage by enemy
 * kind and amplifier count, stealth enemies uncovered by a radar, build and sell refusals through
 * the player's own key path, and a random-wave level that keeps its ten waves. Spawn is how the
 * tests get an enemy, caught through OnEnemySpawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;
using RedInvasionLP.Logic;
using RedInvasionLP.Logic.Stage;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class StageRuleTests
    {
        /// <summary>
        /// The handler is removed right after SpawnEnemy so later spawns cannot overwrite the
        /// result; if no spawn event fires, null is returned.
        /// </summary>
        static Enemy Spawn(Stage stage, Enemy.EnemyBehavior behavior, bool stealth = false)
        {
            Enemy spawned = null;
            System.Action<Enemy> catchIt = e => spawned = e;
            stage.OnEnemySpawn += catchIt;
            var data = new Enemy.EnemySpawnData { Behavior = behavior, IsStealth = stealth };
            stage.SpawnEnemy(new Vector2(0, 20), ref data);
            stage.OnEnemySpawn -= catchIt;
            return spawned;
        }

        [Fact]
        public void TurretDamageFollowsEnemyKindAndAmplifiers()
        {
            var stage = new StageDriver(0, 0).Stage;
            stage.PlaceTurret(new Int2(1, 1), Turret.TurretTypes.Standard, false);
            var turret = stage.Map.GetTurret(new Int2(1, 1));
            int caused;

            // At 50, a Standard enemy takes all of it, while Hard and FlyingLight take half, 25.
            stage.InstantHit(turret, Spawn(stage, Enemy.EnemyBehavior.Standard), 50, out caused);
            Assert.Equal(50, caused);
            stage.InstantHit(turret, Spawn(stage, Enemy.EnemyBehavior.Hard), 50, out caused);
            Assert.Equal(25, caused);
            stage.InstantHit(turret, Spawn(stage, Enemy.EnemyBehavior.FlyingLight), 50, out caused);
            Assert.Equal(25, caused);

            // An amplifier on the cell beside (1, 1) counts toward that turret.
            stage.PlaceTurret(new Int2(1, 0), Turret.TurretTypes.Amplifier, false);
            Assert.Equal(1, turret.AmplifierCount);
            stage.InstantHit(turret, Spawn(stage, Enemy.EnemyBehavior.Standard), 100, out caused);
            Assert.Equal(100, caused);
            // With one amplifier, 100 against Hard causes 62; the killing hit then causes only the
            // health left, 350 - 62 = 288, and the dead enemy ignores further hits.
            var hard = Spawn(stage, Enemy.EnemyBehavior.Hard);
            Assert.Equal(DamageResult.Hit, stage.InstantHit(turret, hard, 100, out caused));
            Assert.Equal(62, caused);
            Assert.Equal(DamageResult.Killed, stage.InstantHit(turret, hard, 1000, out caused));
            Assert.Equal(350 - 62, caused);
            Assert.Equal(DamageResult.Ignored, stage.InstantHit(turret, hard, 1000, out caused));

            stage.SellTurret(stage.Map.GetTurret(new Int2(1, 0)));
            Assert.Equal(0, turret.AmplifierCount);
        }

        [Fact]
        public void StealthEnemiesAreIgnoredUntilARadarUncoversThem()
        {
            var game = new StageDriver(0, 0);
            var stage = game.Stage;
            stage.PlaceTurret(new Int2(1, 1), Turret.TurretTypes.Standard, false);
            var ghost = Spawn(stage, Enemy.EnemyBehavior.Standard, true);
            game.Frames(60);
            // Without a radar the standard turret neither uncovers nor harms the stealth enemy.
            Assert.False(ghost.IsVisible);
            Assert.Equal(ghost.MaxHealth, ghost.Health);

            stage.PlaceTurret(new Int2(1, 3), Turret.TurretTypes.Radar, false);
            game.Frames(60);
            Assert.True(ghost.IsVisible);
            Assert.True(ghost.Health < ghost.MaxHealth);
        }

        [Fact]
        public void PlayerCannotBuildOnTheRoadOrWithoutMoneyNorSellAFixedTurret()
        {
            var game = new StageDriver(0, 2);
            var refusals = 0;
            game.Player.OnCantPlacePurchaseTurret += notPlaceable => refusals++;
            Assert.Equal(Turret.TurretTypes.Standard, game.Stage.Map.GetTurret(new Int2(10, 4)).TurretType);

            game.Build(new Int2(9, 2), Turret.TurretTypes.Standard);
            Assert.Equal(1, refusals);
            Assert.False(game.Stage.Map.IsTurretPlaced(new Int2(9, 2)));

            // The three Bazookas bring only one more refusal, and (12, 4), the last one, is the
            // cell that stays empty.
            game.Build(new Int2(8, 1), Turret.TurretTypes.Bazooka);
            game.Build(new Int2(10, 1), Turret.TurretTypes.Bazooka);
            game.Build(new Int2(12, 4), Turret.TurretTypes.Bazooka);
            Assert.Equal(2, refusals);
            Assert.True(game.Stage.Map.IsTurretPlaced(new Int2(10, 1)));
            Assert.False(game.Stage.Map.IsTurretPlaced(new Int2(12, 4)));

            var paid = 0;
            game.Stage.OnActionPerformed += (cell, money) => paid += money;
            // Y on the level's fixed turret leaves it placed, and no money is reported.
            game.MoveCursorTo(new Int2(10, 4));
            game.Press(Keys.Y);
            Assert.True(game.Stage.Map.IsTurretPlaced(new Int2(10, 4)));
            Assert.Equal(0, paid);
        }

        [Fact]
        public void RandomWavesNeverRunOut()
        {
            var game = new StageDriver(0, 9);
            var waves = game.Stage.WaveManager;
            Assert.Equal(10, waves.Waves.Count);
            Assert.True(waves.Waves[9].IsBoss);
            Assert.True(waves.Waves[4].IsStealth);

            // Past wave two the count is still ten and the manager is not finished, so the waves
            // do not run out.
            game.RunUntil(() => waves.CurrentWave >= 2, 40000);
            Assert.Equal(10, waves.Waves.Count);
            Assert.False(waves.Finished);
        }
    }
}
