/*
 * Each frame, clicks pressMe when KeybindsManager reports that the named input action was pressed
 * this frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivateGUIButtonOnInputAction : MonoBehaviour
{
    public string inputActionName;
    public Button pressMe;

    // Update is called once per frame
    void Update()
    {
        if (KeybindsManager.instance.GetButtonDown(inputActionName))
        {
            pressMe.onClick.Invoke();
        }
    }
}
