/*
 * Whether a hideout is empty or occupied.
 */
namespace ChibiDracula.Logic.Stage.Entities
{
    public enum HideoutState
    {
        Empty,
        Full
    }
}
