/*
 * Outcome of applying damage: ignored, a hit, or a kill.
 */
namespace RedInvasionLP.Logic.Stage
{
    enum DamageResult
    {
        Ignored,
        Hit,
        Killed
    }
}
