/*
 * A text screen with no template, shown under the key OTHER_GAMES, so its title and body come from
 * OTHER_GAMES_TITLE and OTHER_GAMES_TEXT.
 */
using Quasar.GameUtils.Sections;
using Quasar.Render;

namespace Quasar.GameUtils.OtherGames
{
    /// <summary>
    /// The maker's other games.
    /// </summary>
    public class OtherGamesSection : TextSection
    {
        public OtherGamesSection(int returnSection, RenderPass2D renderPass, string gameName)
            : base(returnSection, null, "OTHER_GAMES")
        {
        }
    }
}
