using Quasar.Global;
using Quasar.GUI;
using Quasar.GameUtils.XBLIG.Game;

namespace RedInvasionLP
{
#if WINDOWS || XBOX
    static class Program
    {

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Create XNA context
            XNAGame game = new SimpleXNAGame(1280, 720, true, true, true);

            XBLIGPlatformInterface.Init(game);
            // Start game
            game.Run(new RedInvasionLPGame());
        }
    }
#endif
}
