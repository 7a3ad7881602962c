/*
 * Tracks which tagged trigger zones the object is inside and derives two states from them. Hiding
 * mutes the player's scent particles and fades in a stealth material value; the other state raises
 * the camera. Each state flips only when the first zone of its kind is entered or the last one is
 * left. The fade runs as a coroutine on a shared material float, and the camera is told to change
 * whenever either state flips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HidingArea : MonoBehaviour
{
    // Refs
    public Renderer[] normalRenderers;
    /// <summary>
    /// Switched on when hiding starts, and off again only after the fade-out finishes.
    /// </summary>
    public Renderer[] hideRenderers;
    public Renderer stealthMaterialReference;

    // Values
    public float fadeTime;
    /// <summary>
    /// Shader float that the fades drive between 0 and 1.
    /// </summary>
    private string floatName = "_EffectAmount";
    private float referenceValue;
   
    public List<Collider> stealthZones;
    public List<Collider> cameraZones;

    public bool hiding = false;
    public bool cameraRaised;

    public CharacterCameraUtilities myCharacterCameraUtilities;

    public void Start()
    {
        // A floor of 0.1 seconds keeps the per-frame step Time.deltaTime / fadeTime bounded.
        if (fadeTime < .1)
            fadeTime = .1f;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (stealthZones == null)
        {
            stealthZones = new List<Collider>();
        }
        if (other.CompareTag("HidingArea"))
        {
            // Repeated enter events for the same collider are ignored, so the count matches
            // distinct zones.
            if (!stealthZones.Contains(other))
            {
                stealthZones.Add(other);
            }
            EvaluateHiding();
        }
        
        if (other.CompareTag("CameraArea"))
        {
            if (!cameraZones.Contains(other))
            {
                cameraZones.Add(other);
            }
            EvaluateCamera();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("HidingArea"))
        {
            // Removes the first matching entry once and stops; an unknown collider changes
            // nothing.
            for (int i = 0; i < stealthZones.Count; i++)
            {
                if (stealthZones[i] == other)
                {
                    stealthZones.Remove(other);
                    break;
                }
            }
            EvaluateHiding();
        }

        if (other.CompareTag("CameraArea"))
        {
            for (int i = 0; i < cameraZones.Count; i++)
            {
                if (cameraZones[i] == other)
                {
                    cameraZones.Remove(other);
                    break;
                }
            }
            EvaluateCamera();
        }

    }

    public void EvaluateHiding()
    {
        if (stealthZones == null)
        {
            stealthZones = new List<Collider>();
        }
        // On leaving the last zone, scent emission is restored and the fade runs backward.
        if (hiding && stealthZones.Count <= 0)
        {
            hiding = false;
            var scent = Singleton<PlayerManager>.instance.playerMovement.myScentObject.myAIDetectPS;
            var emit = scent.emission;
            emit.enabled = true;
            Debug.Log("Not Hiding");
            // Stopping the running fade first keeps two fades from stepping the same value at
            // once. The new fade starts from the material's current value, so a half-finished fade
            // reverses smoothly.
            StopAllCoroutines();
            StartCoroutine(DeactivateStealth());
            MoveCamera();
        }
        else if (!hiding && stealthZones.Count > 0)
        {
            Debug.Log("Hiding");
            hiding = true;
            //turn off scent
            var scent = Singleton<PlayerManager>.instance.playerMovement.myScentObject.myAIDetectPS;
            var emit = scent.emission;
            emit.enabled = false;

            for (int i = 0; i < hideRenderers.Length; i++)
            {
                hideRenderers[i].gameObject.SetActive(true);
            }

            StopAllCoroutines();
            StartCoroutine(ActivateStealth());
            MoveCamera();
        }
    }

    public void EvaluateCamera()
    {
        if (cameraZones == null)
        {
            cameraZones = new List<Collider>();
        }
        if (cameraRaised && cameraZones.Count <= 0)
        {
            cameraRaised = false;
            Debug.Log("Not Camera Raised");
            MoveCamera();
        }
        else if(!cameraRaised && cameraZones.Count > 0)
        {
            Debug.Log("Raise Camera");
            cameraRaised = true;
            MoveCamera();
        }
    }

    [ContextMenu("Get Character Camera")]
    public void GetCharacterCamera()
    {
        if(myCharacterCameraUtilities == null)
        {
            myCharacterCameraUtilities = FindObjectOfType<CharacterCameraUtilities>();
        }
    }

    public void MoveCamera()
    {
        GetCharacterCamera();
        if (myCharacterCameraUtilities != null)
        {
            // The camera stays changed while either state is set, so leaving one kind of zone
            // keeps the change if the other still holds.
            myCharacterCameraUtilities.HideChange(hiding || cameraRaised);
        }
    }

    public IEnumerator ActivateStealth()
    {
        // Set below 1 only to enter the loop; the real starting value is read from the material.
        referenceValue = 0;
        while(referenceValue < 1)
        {
            if(stealthMaterialReference != null)
            {
                // Adds Time.deltaTime / fadeTime to the material's current value. With fadeTime
                // 0.5 at 60 frames per second, that is about 0.033 per frame, reaching 1 in about
                // 30 frames.
                referenceValue = Mathf.Clamp01(stealthMaterialReference.sharedMaterial.GetFloat(floatName) + (Time.deltaTime / fadeTime));
                // sharedMaterial is the material asset itself, so every renderer using it changes
                // together.
                stealthMaterialReference.sharedMaterial.SetFloat(floatName, referenceValue);
            }
            else
            {
                // Without a material reference, the loop ends after one frame.
                referenceValue = 1f;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator DeactivateStealth()
    {
        referenceValue = 1;
        while (referenceValue > 0)
        {
            if (stealthMaterialReference != null)
            {
                referenceValue = Mathf.Clamp01(stealthMaterialReference.sharedMaterial.GetFloat(floatName) - (Time.deltaTime / fadeTime));
                stealthMaterialReference.sharedMaterial.SetFloat(floatName, referenceValue);
            }
            else
            {
                referenceValue = 0f;
            }
            yield return new WaitForEndOfFrame();

        }
        // Reached only when the value gets to 0. If a new hide stops this fade early, the hide
        // renderers stay on.
        for (int i = 0; i < hideRenderers.Length; i++)
        {
            hideRenderers[i].gameObject.SetActive(false);
        }
    }

}
