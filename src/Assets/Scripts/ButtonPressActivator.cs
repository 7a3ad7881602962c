/*
 * Each frame, a button press on the named keybind tries the activatables.
 */
using UnityEngine;

public class ButtonPressActivator : Activator
{
    public string buttonName;
    
    private void Update()
    {
        if (Singleton<KeybindsManager>.instance.GetButtonDown(buttonName))
        {
            TryActivateActivatables();
        }
    }
}
