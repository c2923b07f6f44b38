using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.Global;
using Quasar.Input;

namespace RedInvasionLP.Tests
{
    /// <summary>
    /// Runs the game as the host does, a frame at a time, with keys of the keyboard that stands in for the controller.
    /// </summary>
    class GameDriver
    {
        public readonly RedInvasionLPGame Game;

        public GameDriver()
        {
            var device = TestHost.Device;
            // Each driver gets an empty save folder and cleared input indices, so saves and input
            // from earlier tests do not carry over.
            TestHost.NewSaveFolder();
            InputManager.ClearIndices();
            InputManager.ClearForcedPlayerIndex();
            Game = new RedInvasionLPGame();
            Engine.Game = Game;
            Game.InitGame();
            Frame();
            // One frame after InitGame and one after GoToMainScreen, since a section change lands
            // on the next frame.
            Game.GoToMainScreen();
            Frame();
        }

        public GameSection Section { get { return Game.CurrentGameSection; } }

        int frames;

        /// <summary>
        /// Runs a frame with the keys held; draws one frame in ten (drawing is slow without a graphics card).
        /// </summary>
        public void Frame(params Keys[] keys)
        {
            // A fixed 1/60 s per frame, so 60 frames are one second of game time.
            Timer.DefaultTimer.Clock(1 / 60f);
            InputManager.Update(new KeyboardState(keys));
            Game.MainLoop();
            // Frames 0, 10, 20 and so on are drawn, so the first frame always is.
            if (frames++ % 10 == 0)
                Game.Render();
        }

        /// <summary>
        /// Presses and lets go of each key in turn.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                // One frame held, one released, so every key is seen as a new press.
                Frame(key);
                Frame();
            }
        }

        public void RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; !condition(); i++)
            {
                // The default of 3000 frames is 50 seconds of game time.
                if (i >= maxFrames)
                    throw new TimeoutException("the game never got there");
                Frame();
            }
        }
    }
}
