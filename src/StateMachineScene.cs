/*
 * Animator state behaviour that navigates back whenever its state exits.
 */
using UnityEngine;

public class StateMachineScene : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SceneNavigation.Instance.GoToBack();
    }
}
