/*
 * Chooses a new idle index on each entry into the animator state.
 */
using UnityEngine;
public class RandomIdle : StateMachineBehaviour
{
    public Motion[] idles;
    public int lastPlayedIdle = 0;   
    public AnimatorStateInfo myState;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Adding an offset of 1 to Length-1 and then wrapping avoids a repeat: with Length 3 and
        // last 0, the result is 1 or 2.
        lastPlayedIdle = (Random.Range(1, idles.Length) + lastPlayedIdle) % idles.Length;
    }
}
