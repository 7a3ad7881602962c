/*
 * After a delay, shrinks every listed transform to zero over effectDuration and then deactivates
 * them, or only rootEffectGO when that is set. TriggerDestruction, required on the same object,
 * calls Shrink when enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(TriggerDestruction))]
public class ShrinkAndRemove : MonoBehaviour
{
    public float delayTime;
    public float effectDuration;
    private float timeRemaining;

    public List<Transform> transformsToEffect;
    public GameObject rootEffectGO;

    public void Shrink()
    {
        StartCoroutine(WaitAndShrink());
    }

    private IEnumerator WaitAndShrink()
    {
        timeRemaining = delayTime;

        while (timeRemaining > 0)
        {
            yield return new WaitForEndOfFrame();

            timeRemaining -= Time.deltaTime;
        }

        timeRemaining = effectDuration;

        Vector3 scaling = Vector3.one;

        while (timeRemaining > 0)
        {
            yield return new WaitForEndOfFrame();

            timeRemaining -= Time.deltaTime;

            if (timeRemaining < 0)
            {
                timeRemaining = 0;
            }

            // Linear from 1 to 0: with effectDuration 2 and 0.5 seconds left, every transform gets
            // scale 0.25, replacing its own scale; the clamp above makes the last frame exactly
            // zero.
            scaling = Vector3.one * (timeRemaining / effectDuration);

            foreach (Transform t in transformsToEffect)
            {
                if (t != null)
                {
                    t.localScale = scaling;
                }
            }
        }

        if (rootEffectGO != null)
        {
            rootEffectGO.SetActive(false);
        }
        else
        {
            foreach (Transform t in transformsToEffect)
            {
                if (t != null)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }
    }

    [ContextMenu("Load Transforms")]
    public void LoadTransforms()
    {
        transformsToEffect = GetComponentsInChildren<Transform>().ToList();
        // GetComponentsInChildren lists this object's own transform first, so removing index 0
        // leaves only the children to shrink.
        transformsToEffect.RemoveAt(0);
    }
}
