/*
 * Leaves a scent mark: using the ability spawns scentMarkPrefab at the player's position with no
 * rotation and, if the spawned object has a PlayerScentEmitterTrigger, tells it to remove itself
 * after markDuration.
 */
using UnityEngine;

public class LeaveScentMark : PlayerAbility
{
    public float markDuration;
    public Object scentMarkPrefab;

    protected override void UseAbility()
    {
        if (debug)
        {
            Debug.Log("MarkScent.UseAbility()", this);
        }

        if (scentMarkPrefab != null)
        {
            // The `as` cast gives null when the prefab isn't a GameObject, and then the trigger
            // setup is skipped.
            GameObject scentMark = Instantiate(scentMarkPrefab, transform.position, Quaternion.identity) as GameObject;
            if (scentMark != null)
            {
                var trigger = scentMark.GetComponent(typeof(PlayerScentEmitterTrigger)) as PlayerScentEmitterTrigger;
                if (trigger != null)
                {
                    trigger.RemoveAfterDelay(markDuration);
                }
            }
        }
    }
}
