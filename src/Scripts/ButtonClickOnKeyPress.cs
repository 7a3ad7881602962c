using UnityEngine;
using UnityEngine.UI;

public class ButtonClickOnKeyPress : MonoBehaviour
{
    public bool anyKey;
    /// <summary>
    /// Latches so that holding a key fires the button once. It clears only when no key at all is
    /// held.
    /// </summary>
    private bool pressed;

    /// <summary>
    /// Use this name in keybinds settings to set others
    /// </summary>
    public string keyName;
    public Button pressMe;

    private void Start()
    {
        pressed = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (anyKey)
        {
            //1st Click
            if (!pressed)
            {
                if (Input.anyKey)
                {
                    pressed = true;
                    pressMe.onClick.Invoke();
                }
            }
            //Reset when Key Up
            else if (!Input.anyKey)
            {
                pressed = false;
            }
        }

        else if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName))
        {
            pressMe.onClick.Invoke();
        }
    }
}
