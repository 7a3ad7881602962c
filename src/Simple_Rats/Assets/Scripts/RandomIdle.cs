using UnityEngine;
public class RandomIdle : StateMachineBehaviour
{
    public Motion[] idles;
    public int lastPlayedIdle = 0;   
    public AnimatorStateInfo myState;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        lastPlayedIdle = (Random.Range(0, idles.Length - 2) + lastPlayedIdle) % (idles.Length - 1);
    }
}
