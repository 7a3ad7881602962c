/*
 * Gives input focus to a default UI control when this object is enabled. It waits two end-of-frame
 * points, then selects the primary control if it is assigned, active in the hierarchy and
 * interactable. Otherwise it tries the alternate control under the same tests, and if neither
 * passes, the current selection is left alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DefaultSelectable : MonoBehaviour
{
    public Selectable PrimaryDefault;
    [Tooltip("In case the Default Selectable is disabled or not interactable, activate this one instead")]
    public Selectable AlternateDefault;
    public void OnEnable()
    {
        StartCoroutine(DelayedSelectDefault());
    }
    public IEnumerator DelayedSelectDefault()
    {
        // Waiting until the end of the next frame lets controls that are switched on in the same
        // frame as this object count as active when they are tested.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        SelectDefault();
    }

    public void SelectDefault()
    {
        if (PrimaryDefault != null && PrimaryDefault.gameObject.activeInHierarchy && PrimaryDefault.interactable)
        {
            PrimaryDefault.Select();
        }
        else if (AlternateDefault != null && AlternateDefault.gameObject.activeInHierarchy && AlternateDefault.interactable)
        {
            AlternateDefault.Select();
        }
    }
}
