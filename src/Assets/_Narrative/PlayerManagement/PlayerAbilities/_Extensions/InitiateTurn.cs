/*
 * Player ability that advances the pantry game one turn, then fires the animator's "Get Attention"
 * trigger.
 */
using UnityEngine;

public class InitiateTurn : PlayerAbility
{
    public Animator myAnimator;
    public PantryGameManager gameManager;
    protected override void UseAbility()
    {
        base.UseAbility();

        if (gameManager != null)
        {
            gameManager.ExecuteTurn();
        }

        if (myAnimator != null)
        {
            myAnimator.SetTrigger("Get Attention");
        }
    }
}
