/*
 * States an NPC moves through, from idle and patrol to chase, eating and death.
 */
namespace ChibiDracula.Logic.Stage
{
    public enum NPCState
    {
        Idle,
        Patrolling,
        PatrolWait,
        Alert,
        Chase,
        ChaseTired,
        ChaseWait,
        Shooting,
        BeingEaten,
        Dead
    }
}
