using UnityEngine;

// A rat scattered by an owl attack: plays its thrown animation when the owl sequence tosses it.
public class ThrownRatAnimatorOperator : MonoBehaviour
{
    public Animator myAnimator;
    public string mainAnimationState = "Thrown";

    private void Awake()
    {
        if (myAnimator == null)
        {
            myAnimator = GetComponentInChildren<Animator>();
        }
    }

    public void PlayMainAnimation()
    {
        myAnimator.Play(mainAnimationState, 0, 0f);
    }
}
