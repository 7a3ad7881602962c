/*
 * Tunnel mouth built on the hiding spot. Activation adds an entry sound to the hiding-spot
 * behaviour, and public methods fire transition activatables and entry or exit particle effects.
 * Each mouth is paired with otherSide, and the interaction icon is hidden while either end reports
 * the player inside.
 */
using UnityEngine;
using System.Collections.Generic;
using Cinemachine;
using DarkTonic.MasterAudio;

public class MobilitySpot_SqueezeTunnel : MobilitySpot_HidingSpot
{

    public MobilitySpot_SqueezeTunnel otherSide;
    public CinemachineVirtualCameraBase transitionCamera;
    public bool inside;
    public List<Activatable> transitionActivatables;
    public float fadeOutDelay = 1.0f;
    public float fadeOutTime = 0.6f;
    public float fadeInDelay = 0.2f;
    public float fadeInTime = 0.5f;
    public GameObject peekHoleCover;
    public ParticleSystem entryPS;
    public ParticleSystem exitPS;
    public float backOutFade = 0.5f;

    [SoundGroup]
    public string playerEnteredTunnelSound;

    public void ActivateTransitionActivatables()
    {

        // Null entries are skipped, so gaps in the inspector list are allowed. The debug flag
        // comes from the base class.
        foreach (Activatable act in transitionActivatables)
        {
            if (act != null)
            {
                if (debug)
                {
                    Debug.Log("Squeezetunnel Activate", this);
                }
                act.Activate();
            }
        }

    }

    public override void Activate()
    {
        base.Activate();


        MasterAudio.PlaySound3DAtTransformAndForget(playerEnteredTunnelSound, transform, 1.0f);
    }

    public void PlayEntryEffect()
    {
        if(entryPS != null)
        {
            entryPS.Play();
        }
    }

    public void PlayExitEffect()
    {
        if(exitPS != null)
        {
            exitPS.Play();
        }
    }

    public override bool ShowMobilityIcon()
    {
        // Both ends are checked, so neither mouth shows its icon while the player is in the
        // tunnel. otherSide must be assigned, or this throws.
        if (inside || otherSide.inside)
        {
            return false;
        }

        return base.ShowMobilityIcon();
    }


}
