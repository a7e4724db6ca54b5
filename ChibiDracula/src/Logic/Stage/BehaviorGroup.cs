using System.Collections.Generic;

namespace ChibiDracula.Logic.Stage
{
    /**
     * A BehaviorGroup can be seen as a behavior map. Given a set of behaviors (set functions CheckPrerequisites and
     * PerformAction), choose one of the behaviors to perform given their prerequisites are true.
     * The behaviors will be tried to perform in their added order, so FIFO for behavior priorization.
     * For instance, add some behaviors and then perform update to find out if one of them could be performed.
     */
    class BehaviorGroup
    {
        //Behavior list in the order they are introduced
        private List<Behavior> behaviorList;
        //Currently active behavior, the one that finally will perform the PerformAction
        private Behavior current;

        //------------------------------------------------------------------------------------
        public Behavior Current 
        { 
            get 
            {
                return current;
            } 
        }

        //------------------------------------------------------------------------------------
        public void Clear()
        {
            behaviorList.Clear();
        }
        
        //------------------------------------------------------------------------------------
        public BehaviorGroup()
        {
            behaviorList = new List<Behavior>();
        }
        
        //------------------------------------------------------------------------------------
        public void AddBehavior(Behavior b)
        {
            behaviorList.Add(b);
        }

        //------------------------------------------------------------------------------------
        public T GetBehavior<T>() where T : Behavior
        {
            foreach (var b in behaviorList)
            {
                if (b is T)
                {
                    return b as T;
                }
            }
            return null;
        }
        
        //------------------------------------------------------------------------------------
        /**
         * Given the set of behaviors included into the group, this function tries to perform the behavior that has
         * all the prerequisites and has cooldown expired in the order they were added to the group.
         * If none of them can be performed, returns null, otherwise the performed behavior.
         */
        public Behavior Update()
        {
            //Reset current action that will be returned, set it to null
            current = null;
            //Iterate behavior list looking for the first that
            foreach (var b in behaviorList)
            {
                if (current == null)
                {
                    //Check cooldown to see if its available (no action needed (or possible) if false
                    if (b.Update() == true)
                    {
                        current = b;
                    }
                }
                else
                {
                    b.Reset();
                }
            }
            return current;
        }
    }
}
