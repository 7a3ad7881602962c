/*
 * On activation, opens the configured URL with Application.OpenURL, skipping the call when the
 * string is empty.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class OpenExternalURLActivatable : Activatable
{
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name.
    /// </summary>
    [FormerlySerializedAs("URLtoOpen")] public string URLToOpen;
    
    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("Activatable.VirtualActivate()", this);
        }

        if (URLToOpen != "")
        {
            Application.OpenURL(URLToOpen);
        }
    }
}
