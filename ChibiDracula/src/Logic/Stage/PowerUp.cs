/*
 * Power-ups; None marks the absence of a power-up.
 */
namespace ChibiDracula.Logic.Stage
{
    enum PowerUp
    {
        None,

        Stun,
        Cloak,
        Decoy,
        Charm
    }
}
