/*
 * Shows the status bar when the animator enters this state and hides it on exit, doing nothing
 * while no StatusBarShow instance exists.
 */
using UnityEngine;

public class PlayUIShowState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StatusBarShow.Instance != null)
        {
            StatusBarShow.Instance.ShowBar(true);
        }
    }
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StatusBarShow.Instance != null)
        {
            StatusBarShow.Instance.ShowBar(false);
        }
    }
}
