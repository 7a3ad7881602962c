/*
 * Toggles whether the player's AI group follows myTarget. It hands the target to every member when
 * following starts and takes it back when following stops. Group membership events keep later
 * joiners and leavers in step, and forceFollow locks following on.
 */
using UnityEngine;

public class FollowCommand : PlayerAbility
{
    public AITarget myTarget;
    public bool following;
    public bool forceFollow;

    /// <summary>
    /// Static events are subscribed only while the component is enabled, so a disabled component
    /// stops reacting to group changes.
    /// </summary>
    private void OnEnable() {
        PlayerAIGroupManager.characterAddedToGroup += PlayerAIGroupManager_characterAddedToGroup;
        PlayerAIGroupManager.characterRemovedFromGroup += PlayerAIGroupManager_characterRemovedFromGroup;
    }

    private void OnDisable() {
        PlayerAIGroupManager.characterAddedToGroup -= PlayerAIGroupManager_characterAddedToGroup;
        PlayerAIGroupManager.characterRemovedFromGroup -= PlayerAIGroupManager_characterRemovedFromGroup;
    }

    private void PlayerAIGroupManager_characterAddedToGroup(Base_Sense_AI addedRefugee) {
        if(following || forceFollow) {
            addedRefugee.ReceiveTarget(myTarget);
        }
    }

    private void PlayerAIGroupManager_characterRemovedFromGroup(Base_Sense_AI removedRefugee) {
        // Removal drops the target whether or not following is active.
        removedRefugee.RemoveTarget(myTarget);
    }

    protected override void UseAbility() {
        base.UseAbility();
        if (!following) {
            Singleton<PlayerAIGroupManager>.instance.GiveAITargetsForGroup(myTarget);
            following = true;
        }
        else {
            // forceFollow keeps following switched on against player input.
            if (!forceFollow)
            {
                Singleton<PlayerAIGroupManager>.instance.RemoveAITargetsForGroup(myTarget);
                following = false;
            }
        }
    }
    protected override void Update() {
        base.Update();
        if (forceFollow && !following) {
            following = true;
            Singleton<PlayerAIGroupManager>.instance.GiveAITargetsForGroup(myTarget);
        }
    }

    
}
