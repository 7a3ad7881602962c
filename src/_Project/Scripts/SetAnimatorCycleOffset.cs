/*
 * Gives the Animator a random CycleOffset from 0 to 1 at start.
 */
using UnityEngine;

public class SetAnimatorCycleOffset : MonoBehaviour
{
    protected const string f_cycleOffset = "CycleOffset";
    [SerializeField] protected Animator myAnimator;

    private void Start()
    {
        myAnimator?.SetFloat(f_cycleOffset, Random.value);
    }
}
