/*
 * When activated with a brain assigned, turns the CinemachineBrain off, waits to the end of the
 * frame, activates newVCam and turns the brain back on, so the camera switch happens while the
 * brain is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class CutCinemachineBlends : Activatable
{
    public CinemachineBrain myBrain;
    public CinemachineVirtualCamera newVCam;
    protected override void VirtualActivate()
    {
        if (myBrain != null)
        {
            StartCoroutine(ForceToNewCamera());
        }
    }

    public IEnumerator ForceToNewCamera()
    {
        if (debug) Debug.Log("Turn it off and on again!", this);
        myBrain.enabled = false;
        yield return new WaitForEndOfFrame();
        if(newVCam != null) newVCam.gameObject.SetActive(true);
        myBrain.enabled = true;
    }
}
