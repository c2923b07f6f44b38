/*
 * Lists the two game modes, campaign and endless.
 */
namespace RedInvasionLP.Logic.Mode
{
    enum GameMode
    {
        Campaign,
        Endless
    }
}
