/*
 * Puts a line of text in the box and hides it after displayTime seconds; a new line while the box
 * is up replaces the text and restarts the timer. dialogStarted fires only when the box goes from
 * hidden to shown, and dialogStopped fires only when the timer finally runs out, so a quick run of
 * lines raises a single start and stop pair.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// The plain text box for one-off lines that need no Ink story: shows the line for a while, then hides.
public class DialogBox : Singleton<DialogBox>
{
    public delegate void DialogBoxEvent();
    public static event DialogBoxEvent dialogStarted;
    public static event DialogBoxEvent dialogStopped;

    public GameObject dialogBoxRoot;
    public Text dialogText;
    public float displayTime = 4f;

    private Coroutine showingCoroutine;

    public void NewDialog(string text)
    {
        dialogText.text = text;

        if (showingCoroutine != null)
        {
            StopCoroutine(showingCoroutine);
        }
        else
        {
            dialogBoxRoot.SetActive(true);
            if (dialogStarted != null)
            {
                dialogStarted();
            }
        }
        showingCoroutine = StartCoroutine(HideAfterDisplayTime());
    }

    private IEnumerator HideAfterDisplayTime()
    {
        yield return new WaitForSeconds(displayTime);

        dialogBoxRoot.SetActive(false);
        dialogText.text = "";
        showingCoroutine = null;

        if (dialogStopped != null)
        {
            dialogStopped();
        }
    }
}
