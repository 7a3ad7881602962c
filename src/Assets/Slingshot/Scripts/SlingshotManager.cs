/*
 * Holds the slingshot's current targets. Each frame while active, it picks the registered target
 * whose screen position lies nearest the screen centre, exposes it as closestTarget and points the
 * target alignment at its transform. Targets enter and leave through AddTarget and RemoveTarget,
 * and ChangeState(false) empties the list, drops the lock and hides the alignment. SlingshotHit
 * handles the impact, spawning the effect and sound at a point.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

// Keeps the slingshot's aiming state: the targets in sticky range, the one nearest the screen centre that the reticle locks on to, the reticle tuning and the hit effects.
public class SlingshotManager : Singleton<SlingshotManager>
{
    public Slingshot mySlingshot;
    public TargetAlignment myTargetAlignment;
    public Transform targetTransform;
    public bool activeState;

    [Header("Targeting")]
    public float slingshotTargetRange = 30f;
    public float targetStickyRange = 10f;
    public float projectileSpeed = 20f;

    [Header("Reticle")]
    public float reticleLockRotationSpeed = 2f;
    public float reticleLockSize = 60f;
    public float reticleLockSpeed = 2f;
    public float reticleTargetReadySize = 40f;
    public Color reticleTargetReadyTint = Color.red;

    [Header("Hits")]
    public GameObject hitEffectPrefab;
    [SoundGroup]
    public string hitSound;

    public SlingshotTarget closestTarget { get; private set; }

    private List<SlingshotTarget> targets = new List<SlingshotTarget>();

    private void Update()
    {
        if (!activeState)
        {
            return;
        }

        SlingshotTarget nearest = null;
        // Starting at infinity lets the first target always win; with no targets, nearest stays
        // null.
        float nearestDistance = float.PositiveInfinity;
        Vector3 screenCentre = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
        foreach (SlingshotTarget target in targets)
        {
            // Measured in screen pixels on x and y only: on a 1920×1080 screen the centre is (960,
            // 540), and a target at (1000, 570) lies 50 away.
            float distance = Vector3.Distance(new Vector3(target.myScreenCoord.x, target.myScreenCoord.y), screenCentre);
            // Strict less-than, so on a tie the target added earlier keeps the lock.
            if (distance < nearestDistance)
            {
                nearest = target;
                nearestDistance = distance;
            }
        }
        closestTarget = nearest;

        if (myTargetAlignment != null)
        {
            myTargetAlignment.SetTargetTransform(closestTarget != null ? closestTarget.targetTransform : null);
        }
    }

    public void ChangeState(bool newState)
    {
        activeState = newState;
        if (!activeState)
        {
            // After reactivation the list starts empty; only targets added again through AddTarget
            // count.
            targets.Clear();
            closestTarget = null;
            if (myTargetAlignment != null)
            {
                myTargetAlignment.SetTargetTransform(null);
                myTargetAlignment.gameObject.SetActive(false);
            }
        }
    }

    public void AddTarget(SlingshotTarget target)
    {
        if (!targets.Contains(target))
        {
            targets.Add(target);
        }
    }

    public void RemoveTarget(SlingshotTarget target)
    {
        targets.Remove(target);
        // Clears the lock at once so closestTarget does not name a removed target until the next
        // Update.
        if (closestTarget == target)
        {
            closestTarget = null;
        }
    }

    // A slingshot shot struck something: the hit effect and sound at the point.
    public void SlingshotHit(Vector3 point, string hitTag)
    {
        if (hitEffectPrefab != null)
        {
            Instantiate(hitEffectPrefab, point, Quaternion.identity);
        }
        if (!string.IsNullOrEmpty(hitSound))
        {
            MasterAudio.PlaySound3DAtVector3AndForget(hitSound, point, 1f);
        }
    }
}
