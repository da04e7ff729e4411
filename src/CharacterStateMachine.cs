/*
 * Animator state callback that looks for a Character on the animator's parent transform each time
 * a state is entered. If the state is either idle animation, it marks the character idle and
 * schedules the alternative idle. Otherwise it clears idle and cancels that schedule.
 */
using UnityEngine;

public class CharacterStateMachine : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Looks one level up from the Animator's object; with no parent or no Character there, the
        // callback does nothing.
        Transform tr = animator.transform.parent;
        if (tr != null) {
            Character character = tr.GetComponent<Character>();
            if (character != null) {
                if (stateInfo.IsName(character.GetIdleAnimationName()) ||
                    stateInfo.IsName(character.GetAlternativeIdleAnimationName())) {
                    character.SetIsIdle(true);

                    character.WaitToPlayAlternativeIdleAnimation();
                }
                else {
                    character.SetIsIdle(false);

                    character.CancelPlayingAlternativeIdleAnimation();
                }
            }
        }
    }
}
