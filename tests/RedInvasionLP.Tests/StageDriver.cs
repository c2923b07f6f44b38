using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;
using Quasar.Input;
using RedInvasionLP.Logic.Mode.Campaign;
using RedInvasionLP.Logic.Stage;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RedInvasionLP.Tests
{
    /// <summary>
    /// Plays a level of the shipped Levels.xml through the game's StageLoader and Stage, one frame at a time,
    /// with the controller state a player would give.
    /// </summary>
    class StageDriver
    {
        public readonly Stage Stage;
        readonly DefaultXboxGamepadGroup input;

        public Turret.TurretTypes PurchaseChoice = Turret.TurretTypes.Standard;

        public StageDriver(int world, int level)
        {
            StageLoader.Instance.StageParameters = new StageParameters
            {
                Level = WorldDefinitionManager.GetWorld(world).Levels[level],
                PlayerIndex = PlayerIndex.One
            };
            Stage = (Stage)StageLoader.Instance.LoadStage();
            Stage.Player.OnHideTurretPurchaseScreen += () => PurchaseChoice;
            input = (DefaultXboxGamepadGroup)typeof(Player)
                .GetField("inputGroup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Stage.Player);

            Stage.StartGame();
            Stage.MessageAccepted();
        }

        public Player Player { get { return Stage.Player; } }

        public void Frame(Buttons buttons = 0, Vector2 stick = default(Vector2), float rightTrigger = 0)
        {
            Timer.DefaultTimer.Clock(1 / 60f);
            input.Update(new GamePadState(new GamePadThumbSticks(stick, Vector2.Zero),
                new GamePadTriggers(0, rightTrigger), new GamePadButtons(buttons), new GamePadDPad()));
            Stage.Update();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>
        /// Runs frames until the condition holds; fails past the limit.
        /// </summary>
        public void RunUntil(Func<bool> condition, int maxFrames = 20000)
        {
            for (int i = 0; !condition(); i++)
            {
                if (i >= maxFrames)
                    throw new TimeoutException("the stage never got there");
                Frame();
            }
        }

        public void Press(Buttons button)
        {
            Frame(button);
            Frame();
        }

        /// <summary>
        /// Steers the cursor with the left stick onto the cell and lets it settle there.
        /// </summary>
        public void MoveCursorTo(Int2 cell)
        {
            for (int i = 0; i < 2000 && Player.CurrentCell != cell; i++)
            {
                Vector2 delta = cell * 10f - Player.CursorPoint;
                Frame(0, new Vector2(Math.Sign(delta.X), -Math.Sign(delta.Y)) * (delta.Length() > 5 ? 1f : 0.3f));
            }
            Frames(30);
            if (Player.CurrentCell != cell)
                throw new InvalidOperationException("the cursor never reached " + cell);
        }

        /// <summary>
        /// Builds the chosen turret on the cell as a player does: right trigger for the menu, A to build, B to leave build mode.
        /// </summary>
        public void Build(Int2 cell, Turret.TurretTypes type)
        {
            MoveCursorTo(cell);
            PurchaseChoice = type;
            Frame(0, Vector2.Zero, 1);
            Frame();
            Press(Buttons.A);
            Press(Buttons.B);
        }
    }
}
