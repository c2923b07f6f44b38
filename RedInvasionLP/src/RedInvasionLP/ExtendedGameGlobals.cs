/*
 * Defines string key constants, one award name and one stat name, for lookup elsewhere.
 */
using Microsoft.Xna.Framework;
using RedInvasionLP.Logic.Mode;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP
{
    static class GameAwards
    {
        public const string Marksman = "marksman";
    }

    static class GameStats
    {
        public const string PlayTime = "play_time";
    }
}
