/*
 * Lifecycle and pause states of a stage.
 */
namespace ChibiDracula.Logic.Stage
{
    enum StageState
    {
        Created,
        Playing,
        Ending,
        Finished,
        Paused,
        ShowingMessage
    }
}
