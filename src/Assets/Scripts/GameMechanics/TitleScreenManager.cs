/*
 * Drives a title screen. It hides a "press key" prompt for a set delay, then waits for the chosen
 * key or any key. It then shows a save panel for a fixed time and loads the next scene through a
 * screen fade. Update moves through these stages using the shown and loading flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenManager : MonoBehaviour
{
    /// <summary>
    /// Absolute game time at which the prompt appears, set once in Start.
    /// </summary>
    float timeToShow;
    public float waitTillShowPrompt = 5.0f;
    public string sceneToLoad;

    public bool anyKey;
    public KeyCode keyToPress;

    public Text pressKeyText;

    public bool shown;
    public bool loading;

    public GameObject savePanel;
    public float savePanelMaxWait = 3.0f;
    public float savePanelWaitTime;

    public bool showSavePanel;

    // Start is called before the first frame update
    void Start()
    {
        timeToShow = Time.time + waitTillShowPrompt;
        pressKeyText.enabled = false;
        pressKeyText.text = "Press ? to continue";
        // With no key chosen, any key counts. The "?" in the prompt text becomes "Any Key" or the
        // key's name; for example, KeyCode.Space gives "Press Space to continue".
        if (keyToPress == KeyCode.None)
        {
            anyKey = true;
        }
        if (anyKey)
        {
            pressKeyText.text = pressKeyText.text.Replace("?", "Any Key");
        }
        else
        {
            pressKeyText.text = pressKeyText.text.Replace("?", keyToPress.ToString());
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (shown)
        {
            // While loading is set, further key presses are ignored, so the save panel deadline is
            // set only once.
            if (!loading)
            {
                if (anyKey && Input.anyKeyDown)
                {
                    loading = true;
                    showSavePanel = true;
                    savePanelWaitTime = Time.time + savePanelMaxWait;
                    savePanel.SetActive(true);
                }
                else
                {
                    if (Input.GetKeyDown(keyToPress))
                    {
                        loading = true;
                        showSavePanel = true;
                        savePanelWaitTime = Time.time + savePanelMaxWait;
                        savePanel.SetActive(true);
                    }
                }
            }

            // The scene loads when the wait has passed. For example, with a 3-second wait, a press
            // at time 10 loads at time 13. Clearing showSavePanel first keeps LoadLevel from being
            // called on every later frame.
            if (showSavePanel && savePanelWaitTime < Time.time)
            {
                showSavePanel = false;
                ScreenFade.LoadLevel(sceneToLoad);
            }
        }
        else
        {
            if (timeToShow < Time.time)
            {
                shown = true;
                pressKeyText.enabled = true;
            }
        }



    }
}
