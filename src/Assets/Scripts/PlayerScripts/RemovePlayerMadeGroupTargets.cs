/*
 * While Grouping controls are enabled, a press whistles and triggers the attention animation, and
 * a release removes the targets the current group made with this ability. The release step needs
 * OnPressAndRelease activation.
 */
using UnityEngine;

public class RemovePlayerMadeGroupTargets : PlayerAbility
{
    [SerializeField] PlayerScoutAudio scoutAudio;
    public Animator myAnimator;

    protected override void UseAbility()
    {
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping) == true)
        {
            base.UseAbility();
            scoutAudio.PlayWhistleSound(transform);
            if (myAnimator != null)
            {
                myAnimator.SetTrigger("Get Attention");
            }
        }
    }
    protected override void EndAbility()
    {
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping) == true)
        {
            Singleton<PlayerAIGroupManager>.instance.RemoveCurrentGroupAbilityAITargets();
        }
    }
}
