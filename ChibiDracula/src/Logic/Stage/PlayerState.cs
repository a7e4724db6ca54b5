/*
 * States of the player: standard, hidden, drinking or dead.
 */
namespace ChibiDracula.Logic.Stage
{
    enum PlayerState
    {
        Standard,
        Hidden,
        Drinking,
        Dead
    }
}
