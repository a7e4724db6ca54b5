/*
 * Whether a sign is shown or hidden.
 */
namespace ChibiDracula.Logic.Stage.Entities
{
    public enum SignState
    {
        Show,
        Hide
    }
}
