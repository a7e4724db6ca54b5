/*
 * An NPC behavior whose prerequisites always hold and whose action sets the character to the idle
 * state, so it can act as a catch-all choice.
 */
namespace ChibiDracula.Logic.Stage.Behaviors
{
    class IdleBehavior : NPCBehavior
    {
        public IdleBehavior(NPCEntity character)  : base(character)
        {
        }

        //------------------------------------------------------------------------------------
        public override bool CheckPrerequisites()
        {
            return true;
        }

        //------------------------------------------------------------------------------------
        public override void PerformAction()
        {
            Character.State = NPCState.Idle;
        }
    }
}
