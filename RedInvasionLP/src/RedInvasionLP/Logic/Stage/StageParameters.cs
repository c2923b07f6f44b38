/*
 * Carries the player index and level definition that StageLoader uses to build a stage.
 */
using Microsoft.Xna.Framework;

namespace RedInvasionLP.Logic.Stage
{
    internal class StageParameters
    {
        PlayerIndex playerIndex;
        LevelDefinition level;

        public PlayerIndex PlayerIndex { get { return playerIndex; } set { playerIndex = value; } }
        public LevelDefinition Level { get { return level; } set { level = value; } }
    }
}
