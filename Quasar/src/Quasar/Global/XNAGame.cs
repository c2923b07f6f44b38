using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Input;

namespace Quasar.Global
{
    /// <summary>
    /// The XNA game that hosts the engine: it clocks the default timer, reads the input, and updates and draws
    /// the engine's game each frame.
    /// </summary>
    public class XNAGame : Microsoft.Xna.Framework.Game
    {
        protected GraphicsDeviceManager graphics;
        private Game game;

        /// <summary>
        /// The back buffer defaults to the Engine GUI size; subclasses may override it in their
        /// constructors.
        /// </summary>
        public XNAGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = (int)Engine.GUIWidth;
            graphics.PreferredBackBufferHeight = (int)Engine.GUIHeight;
        }

        /// <summary>
        /// Runs the engine's game until it finishes or the window closes.
        /// </summary>
        public void Run(Game game)
        {
            // Start must come first, so Initialize, which Run calls, finds the game to initialise.
            Start(game);
            Run();
        }

        /// <summary>
        /// Hands the engine's game to the host without running the loop: frames then run one by one with RunOneFrame.
        /// </summary>
        public void Start(Game game)
        {
            this.game = game;
            Engine.Game = game;
        }

        protected override void Initialize()
        {
            // base.Initialize creates the graphics device, which the Engine and InitGame need.
            base.Initialize();
            Engine.Device = GraphicsDevice;
            if (game != null)
                game.InitGame();
        }

        protected override void Update(GameTime gameTime)
        {
            // The timer is clocked before the input, so the gamepads stamp their times with this
            // frame's time.
            Timer.DefaultTimer.Clock((float)gameTime.ElapsedGameTime.TotalSeconds);
            // An inactive window gets an empty keyboard, so keys typed into other windows drive
            // nothing.
            InputManager.Update(IsActive ? Keyboard.GetState() : new KeyboardState());
            if (game != null)
            {
                game.MainLoop();
                if (game.Finished)
                    Exit();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(Color.Black);
            if (game != null)
            {
                // The game draws while holding the Engine render lock, and other holders of that
                // lock wait for it.
                lock (Engine.Instance.RenderLock)
                {
                    game.Render();
                }
            }
            base.Draw(gameTime);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            // The game is disposed before the Engine it runs on.
            if (game != null)
                game.Dispose();
            Engine.Dispose();
            base.OnExiting(sender, args);
        }
    }
}
