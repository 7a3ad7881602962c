/*
 * Pushes rigidbodies away from a point with an impulse explosion force. Explode does the work one
 * frame later, not during the call. The centre is this object's position plus offset, unless
 * SetExplosionPosition has fixed it. The bodies come from the serialized list, or from an overlap
 * sphere when that list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(TriggerDestruction))]
public class ExplosionAtPoint : MonoBehaviour
{

    public Vector3 offset;
    [Tooltip("")]
    public Vector3 targetPosition;
    public float upwardsModifier = 1;
    public float explosionForce;
    public float radius;

    private bool targetPositionSet;

    public List<Rigidbody> rigidbodies;

    public void Explode()
    {
        StartCoroutine(ExplodeRoutine());
    }

    private IEnumerator ExplodeRoutine()
    {
        yield return null;

        if (!targetPositionSet)
        {
            targetPosition = transform.position + offset;
        }

        // The sphere is centred on this object, not on the explosion point. A body with several
        // colliders is added once, and the gathered list is kept for later explosions.
        if (rigidbodies == null || rigidbodies.Count < 1)
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
            rigidbodies = new List<Rigidbody>();
            foreach (Collider currCol in colliders)
            {
                if (currCol.attachedRigidbody != null && !rigidbodies.Contains(currCol.attachedRigidbody))
                {
                    rigidbodies.Add(currCol.attachedRigidbody);
                }
            }
        }

        Debug.DrawRay(targetPosition, Vector3.up * radius, Color.yellow, 3f);

        foreach (Rigidbody rb in rigidbodies)
        {
            if (rb != null)
            {
                rb.AddExplosionForce(explosionForce, targetPosition, radius, upwardsModifier, ForceMode.Impulse);
            }
        }
    }

    [ContextMenu("Set Explosion Position Manually")]
    private void SetExplosionPositionManually()
    {
        SetExplosionPosition(transform.position);
    }

    /// <summary>
    /// offset is added here as well, and the flag stops later explosions from recomputing the
    /// point.
    /// </summary>
    public void SetExplosionPosition(Vector3 newPosition)
    {
        targetPosition = newPosition + offset;
        targetPositionSet = true;
    }

    [ContextMenu("Load Rigidbodies")]
    public void LoadRigidbodies()
    {
        rigidbodies = GetComponentsInChildren<Rigidbody>().ToList<Rigidbody>();
    }
}
