using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;
using Quasar.GUI;
using Quasar.Input;
using RedInvasionLP.Logic.Mode.Campaign;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Scenes;
using RedInvasionLP.Template;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RedInvasionLP.Tests
{
    /// <summary>
    /// Plays a level of the shipped Levels.xml through the game's StageLoader and Stage, one frame at a time,
    /// with the keys a player would press on the keyboard that stands in for the controller.
    /// </summary>
    class StageDriver
    {
        public readonly Stage Stage;
        readonly UpgradeLayout upgradeLayout;

        // the keys of the left stick that point at each option of the upgrade wheel, clockwise from the top
        static readonly Keys[][] WheelDirections = {
            new[] { Keys.Up }, new[] { Keys.Up, Keys.Right }, new[] { Keys.Right }, new[] { Keys.Down, Keys.Right },
            new[] { Keys.Down }, new[] { Keys.Down, Keys.Left }, new[] { Keys.Left }, new[] { Keys.Up, Keys.Left } };

        public StageDriver(int world, int level)
        {
            // Reading Device creates the game and its graphics device before the stage loads.
            var device = TestHost.Device;
            TemplateManager.Templates.AddTemplate(ExtendedGameTemplate.Template, new ExtendedGameTemplate());
            // Input state is static and shared by every driver in the run, so indices from an
            // earlier test are cleared first.
            InputManager.ClearIndices();
            InputManager.ClearForcedPlayerIndex();
            StageLoader.Instance.StageParameters = new StageParameters
            {
                Level = WorldDefinitionManager.GetWorld(world).Levels[level],
                PlayerIndex = PlayerIndex.One
            };
            Stage = (Stage)StageLoader.Instance.LoadStage();
            upgradeLayout = new UpgradeLayout(Stage);

            // Enter is A on the keyboard pad; it is pressed once after StartGame, as a player
            // would at the start of the level.
            Stage.StartGame();
            Press(Keys.Enter);
        }

        public Player Player { get { return Stage.Player; } }

        /// <summary>
        /// Runs a frame with the keys of the keyboard that stands in for the controller held, as the stage section does.
        /// </summary>
        public void Frame(params Keys[] keys)
        {
            // A fixed 1/60 s step makes every frame the same length whatever the wall clock does.
            Timer.DefaultTimer.Clock(1 / 60f);
            // Only the listed keys are held this frame; every other key reads as released.
            InputManager.Update(new KeyboardState(keys));
            Stage.Update();
            upgradeLayout.Update();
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
            // The condition is checked before each frame, so a condition already true runs no
            // frames, and the limit counts frames run.
            for (int i = 0; !condition(); i++)
            {
                if (i >= maxFrames)
                    throw new TimeoutException("the stage never got there");
                Frame();
            }
        }

        public void Press(Keys key)
        {
            // One frame down and one up, so a second Press of the same key reads as a new press.
            Frame(key);
            Frame();
        }

        /// <summary>
        /// Steers the cursor with the left stick onto the cell and lets it settle there.
        /// </summary>
        public void MoveCursorTo(Int2 cell)
        {
            // The 2000-frame bound stops a cell the cursor can't reach from looping forever.
            for (int i = 0; i < 2000 && Player.CurrentCell != cell; i++)
            {
                // Cells are 10 units apart: for cell (6,4) with the cursor at (52,40), delta is
                // (8,0), so only Right is held. The ±4 dead zone stops the stick near the target
                // so it doesn't swing back and forth.
                Vector2 delta = cell * 10f - Player.CursorPoint;
                Frame((delta.X > 4 ? new[] { Keys.Right } : delta.X < -4 ? new[] { Keys.Left } : new Keys[0])
                    .Concat(delta.Y > 4 ? new[] { Keys.Down } : delta.Y < -4 ? new[] { Keys.Up } : new Keys[0]).ToArray());
            }
            // Thirty idle frames let the cursor coast to rest; the cell is checked again
            // afterwards because it can drift off.
            Frames(30);
            if (Player.CurrentCell != cell)
                throw new InvalidOperationException("the cursor never reached " + cell);
        }

        /// <summary>
        /// Builds the turret on the cell as a player does: right trigger (C) opens the upgrade wheel, the stick points
        /// at the turret's option (the level's available turrets in order, clockwise from the top), releasing the
        /// trigger chooses it, A builds, B leaves build mode.
        /// </summary>
        public void Build(Int2 cell, Turret.TurretTypes type)
        {
            MoveCursorTo(cell);
            // The wheel lists only available turrets, so the option is the count of available
            // types before this one. If only types 0 and 2 are available and type is 3, the option
            // is 2, which is Right.
            int option = Enumerable.Range(0, (int)type).Count(i => Stage.LevelDefinition.IsTurretAvailable((Turret.TurretTypes)i));
            // Trigger alone first, then stick with trigger held, then stick without trigger: the
            // release on the third frame chooses the pointed option.
            Frame(Keys.C);
            Frame(WheelDirections[option].Concat(new[] { Keys.C }).ToArray());
            Frame(WheelDirections[option]);
            Press(Keys.Enter);
            Press(Keys.Escape);
        }
    }
}
