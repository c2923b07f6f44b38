/*
 * Lists a stage's lifecycle states, including paused and showing a message.
 */
namespace RedInvasionLP.Logic.Stage
{
    public enum StageState
    {
        Created,
        Playing,
        Ending,
        Finished,
        Paused,
        ShowingMessage
    }
}
