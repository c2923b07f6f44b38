/*
 * Plays levels of world 0 end to end through StageDriver with the player's keys: an enemy walking
 * to the base, a built turret earning kill money, upgrade and sell prices, winning and losing, and
 * a care package. Each wait goes through RunUntil, which fails after its frame limit instead of
 * hanging.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;
using RedInvasionLP.Logic;
using RedInvasionLP.Logic.Stage;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class StageTests
    {
        // Valley: road from the spawn at (0,2) to the base at (14,5); turret points beside it
        static readonly Int2 TurretPointByRoad = new Int2(6, 4);

        [Fact]
        public void WaveWalksTheRoadToTheBaseAndCostsLives()
        {
            var game = new StageDriver(0, 0);
            Enemy first = null;
            game.Stage.OnEnemySpawn += e => { if (first == null) first = e; };
            var basesReached = 0;
            game.Stage.OnEnemyReachedBase += e => basesReached++;

            game.RunUntil(() => first != null);
            Assert.Equal(new Int2(0, 2), first.CurrentCell);
            var map = game.Stage.LevelDefinition.Map;
            game.RunUntil(() => basesReached > 0);

            // One enemy at the base takes a life, leaving 19, and it stands on the first base
            // position.
            Assert.Equal(19, game.Player.Lives);
            Assert.Equal(map.BasePositions[0], first.CurrentCell);
        }

        [Fact]
        public void BuiltTurretKillsEnemiesAndPaysMoney()
        {
            var game = new StageDriver(0, 0);
            var kills = 0;
            game.Stage.OnEnemyDie += e => kills++;

            game.Build(TurretPointByRoad, Turret.TurretTypes.Standard);

            var turret = game.Stage.Map.GetTurret(TurretPointByRoad);
            Assert.Equal(Turret.TurretTypes.Standard, turret.TurretType);
            // The level starts with 600 money, and building takes exactly the Standard price.
            Assert.Equal(600 - GameGlobals.TurretPrice(Turret.TurretTypes.Standard), game.Player.Money);

            var moneyBefore = game.Player.Money;
            game.RunUntil(() => kills > 0);
            Assert.True(game.Player.Money > moneyBefore);
        }

        [Fact]
        public void UpgradeAndSellPricesFollowGameGlobals()
        {
            var game = new StageDriver(0, 0);
            game.Build(TurretPointByRoad, Turret.TurretTypes.Standard);
            var turret = game.Stage.Map.GetTurret(TurretPointByRoad);
            var charged = 0;
            game.Stage.OnActionPerformed += (cell, money) => charged = money;

            // Enter right after building does not upgrade; only once CanApplyUpgrades holds does
            // the next Enter reach Level1.
            game.Press(Keys.Enter);
            Assert.Equal(Turret.TurretUpgradeLevel.Stock, turret.UpgradeLevel);

            game.RunUntil(() => turret.CanApplyUpgrades);
            game.Press(Keys.Enter);
            Assert.Equal(Turret.TurretUpgradeLevel.Level1, turret.UpgradeLevel);
            Assert.Equal(-120, charged);

            game.Press(Keys.Y);
            Assert.Null(game.Stage.Map.GetTurret(TurretPointByRoad));
            // Selling refunds 8/10 of what the turret cost, 200 plus the 120 upgrade: 320 * 8 / 10
            // = 256.
            Assert.Equal((200 + 120) * 8 / 10, charged);
        }

        [Fact]
        public void StageIsWonWhenTheWavesRunOutAndLostAtZeroLives()
        {
            var won = new StageDriver(0, 0);
            // Four Standard turrets hold the level; the same level with none is lost at zero
            // lives.
            foreach (var cell in new[] { new Int2(6, 4), new Int2(8, 4), new Int2(4, 1), new Int2(10, 6) })
                won.Build(cell, Turret.TurretTypes.Standard);
            won.RunUntil(() => won.Stage.IsFinished, 40000);
            Assert.True(won.Stage.WonLevel);
            Assert.True(won.Player.Lives > 0);

            var lost = new StageDriver(0, 0);
            lost.RunUntil(() => lost.Stage.IsFinished, 40000);
            Assert.False(lost.Stage.WonLevel);
            Assert.Equal(0, lost.Player.Lives);
        }

        [Fact]
        public void CarePackageIsDroppedPickedAndUsed()
        {
            var game = new StageDriver(0, 0);
            Int2? pad = null;
            game.Stage.OnDropCarePackage += (cell, type) => pad = cell;
            game.RunUntil(() => pad != null);

            // Enter on the dropped package's cell picks it up; X uses it and adds
            // CarePackageMoneyAmount.
            game.MoveCursorTo(pad.Value);
            game.Press(Keys.Enter);
            Assert.True(game.Player.HasCarePackage);
            Assert.Equal(CarePackages.Money, game.Player.CarePackageType);

            var money = game.Player.Money;
            game.Press(Keys.X);
            Assert.False(game.Player.HasCarePackage);
            Assert.Equal(money + GameGlobals.CarePackageMoneyAmount, game.Player.Money);
        }
    }
}
