using UnityEngine;

namespace TankMerger
{
    /// <summary>
    /// Needs ChefController.GetInstance to be set before any chef state is entered.
    /// </summary>
    public class ChefStateBehaviour : StateMachineBehaviour
    {
        // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Clears Tap and Work on every state entry so the bools act like one-shot triggers.
            ChefController.GetInstance().ResetState();
        }
    }
}
