/*
 * A grouping command in two parts, each running only while Grouping controls are enabled. On press
 * it records the press time, whistles and plays an attention animation. On release it asks the
 * group manager to create AI targets, either at the point under the wayglass view centre or at the
 * player's own position. It relies on the base class calling EndAbility, which happens only with
 * OnPressAndRelease activation.
 */
using UnityEngine;

public class PlaceRefugeeAITarget : PlayerAbility
{
    public AITargetManager.AITargetType myTargetType;
    public AITargetManager.AITargetType myLongTargetType;
    public float maxSnapDistance;
    public Wayglass myWayglass;
    public LayerMask wayglassRaycastLayerMask;
    public Animator myAnimator;
    public PlayerAnimation_Base myPlayerAnimationScript;
    [SerializeField] PlayerScoutAudio scoutAudio;
    [SerializeField] bool placeScurryTargets = false;

    protected override void UseAbility()
    {
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping) == true)
        {
            // Stores the press time that IsLongPress reads on release.
            base.UseAbility();
            scoutAudio.PlayWhistleSound(transform);
            // The animation script's wave is used only when it reports the player grounded;
            // otherwise the animator trigger is set directly.
            if (myPlayerAnimationScript != null && myPlayerAnimationScript.IsGrounded == true) //Try and use script instead
            {
                myPlayerAnimationScript.Wave();
            }
            else
            {
                if (myAnimator != null)
                {
                    myAnimator.SetTrigger("Get Attention");
                }
            }
        }
    }

    protected override void EndAbility()
    {
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping) == true)
        {
            AITargetManager.AITargetType tempType = myTargetType;
            // Holding longer than longPressTime swaps in the long-press target type.
            if (IsLongPress())
            {
                tempType = myLongTargetType;
            }

            if (debug)
            {
                Debug.Log("PlaceRefugeeWaypoint.UseAbility()");
            }
            if (myWayglass != null && myWayglass.wayglassActive == true && myWayglass.myCamera != null)
            {
                Ray ray = myWayglass.myCamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
                RaycastHit hit;
                // The ray goes from the screen centre through the wayglass camera, up to 100
                // units, and ignores triggers; a miss creates nothing.
                if (Physics.Raycast(ray, out hit, 100, wayglassRaycastLayerMask, QueryTriggerInteraction.Ignore))
                {
                    if (debug)
                    {
                        Debug.Log("Raycast hit, making waypoint");
                        Debug.DrawLine(ray.origin, hit.point, Color.yellow, 5);
                    }

                    Singleton<PlayerAIGroupManager>.instance.CreateAiTargetsForGroup(hit.point, maxSnapDistance, tempType);
                }
            }
            else if (myWayglass == null || myWayglass.mySlingshot.slingshotActive == false)
            {
                Singleton<PlayerAIGroupManager>.instance.CreateAiTargetsForGroup(transform.position, maxSnapDistance, tempType, placeScurryTargets);
            }
        }
    }
}
