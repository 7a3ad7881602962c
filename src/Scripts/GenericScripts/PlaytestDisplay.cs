/*
 * Runs a persistent banner: an image fades out at start, then a list of text lines cycles without
 * end. Each line is stretched open vertically, held, then squashed shut before the next. Start
 * hides every line at y scale 0, begins the image fade-out and launches LineUpdater. LineUpdater
 * waits showWarningScreen seconds, then drives a four-phase loop through currentLineStatus. All
 * waits use WaitForSecondsRealtime, so the animation ignores Time.timeScale, and DontDestroyOnLoad
 * keeps the object across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlaytestDisplay : MonoBehaviour
{
    public float timeBetweenShows = 10f;
    public float shrinkShowTime = .5f;
    public float showWarningScreen = 5f;
    public GameObject playTestTestBuild;
    public Image playTestTestBuildImage;

    public List<GameObject> textLines = new List<GameObject>();
    public int currentLineIndex = 0;
    /// <summary>
    /// Each step coroutine sets the next phase before yielding, so LineUpdater advances hidden,
    /// showing, shown, hiding, and back to hidden.
    /// </summary>
    public lineStatus currentLineStatus;
    public enum lineStatus
    {
        hidden,
        showing,
        shown,
        hiding
    }

    /// <summary>
    /// LineUpdater checks this once per completed step; OnDisable clears it, so the loop exits at
    /// the next check.
    /// </summary>
    public bool updateLines;
    private Color playTestImageColor;
    private void Start()
    {
        // The colour is cached so the fades change only its alpha and keep the RGB set in the
        // editor.
        playTestImageColor = playTestTestBuildImage.color;
        DontDestroyOnLoad(gameObject);
        Vector3 tempScale = new Vector3(1, 0, 1);
        foreach (GameObject line in textLines)
        {
            line.transform.localScale = tempScale;
        }

        // HidePlayTestTestBuild first forces alpha to 1, so the image starts fully opaque and
        // fades out over roughly 50 steps of 0.02 real seconds.
        StartCoroutine(HidePlayTestTestBuild());
        updateLines = true;
        StartCoroutine(LineUpdater(showWarningScreen));
    }
    private void OnEnable ()
    {
        SceneManager.sceneLoaded += SceneLoaded;
    }
    private void OnDisable ()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
        updateLines = false;
    }
    private void SceneLoaded(Scene sceneLoaded, LoadSceneMode loadMode)
    {
    }

    /// <summary>
    /// Fades the image in, holds it for showWarningScreen real seconds, then fades it out.
    /// </summary>
    IEnumerator ActivatePlayTestImage()
    {
        yield return ShowPlayTestTestBuild();
        yield return new WaitForSecondsRealtime(showWarningScreen);
        yield return HidePlayTestTestBuild();
    }
    IEnumerator ShowPlayTestTestBuild()
    {
        playTestImageColor.a = 0;
        playTestTestBuildImage.color = playTestImageColor;
        playTestTestBuild.SetActive(true);
        float currTime = 0;
        while (currTime < 1)
        {
            currTime += .02f;
            yield return new WaitForSecondsRealtime(.02f);

            // shrinkShowTime cancels out, so alpha equals currTime, about 0.5 after 25 steps; the
            // 0.02 sums can land slightly off 1, hence the explicit final value.
            playTestImageColor.a = shrinkShowTime * currTime / shrinkShowTime;
            playTestTestBuildImage.color = playTestImageColor;
        }
        playTestImageColor.a = 1;
        playTestTestBuildImage.color = playTestImageColor;
    }
    IEnumerator HidePlayTestTestBuild()
    {
        playTestImageColor.a = 1;
        playTestTestBuildImage.color = playTestImageColor;
        float currTime = 0;
        while (currTime < 1)
        {
            currTime += .02f;
            yield return new WaitForSecondsRealtime(.02f);

            playTestImageColor.a = shrinkShowTime * (1 - currTime) / shrinkShowTime;
            playTestTestBuildImage.color = playTestImageColor;
        }
        playTestImageColor.a = 0;
        playTestTestBuildImage.color = playTestImageColor;
        playTestTestBuild.SetActive(false);

        yield return null;
    }


    IEnumerator LineUpdater(float initialWaitTime)
    {
        yield return new WaitForSecondsRealtime(initialWaitTime);

        while (updateLines)
        {
            switch (currentLineStatus)
            {
                case lineStatus.hidden:
                    yield return ShowNextLine();
                    break;
                case lineStatus.showing:
                    yield return ShowingLine();
                    break;
                case lineStatus.shown:
                    yield return HideCurrentLine();
                    break;
                case lineStatus.hiding:
                    yield return HidingLine();
                    break;
            }
        }
    }

    IEnumerator ShowNextLine ()
    {
        currentLineStatus = lineStatus.showing;
        // The index advances before animating, so starting from 0 the first line shown is index 1;
        // with three lines the order is 1, 2, 0, 1. An empty list makes this modulo throw.
        currentLineIndex = (currentLineIndex + 1) % textLines.Count;
        float currTime = 0;
        Vector3 tempScale = new Vector3(1, 0, 1);
        while (currTime < 1)
        {
            currTime += .02f;
            yield return new WaitForSecondsRealtime(.02f);

            tempScale.y = shrinkShowTime * currTime / shrinkShowTime;
            textLines[currentLineIndex].transform.localScale = tempScale;

        }
        tempScale.y = 1;
        textLines[currentLineIndex].transform.localScale = tempScale;
    }
    IEnumerator ShowingLine ()
    {
        currentLineStatus = lineStatus.shown;
        // Keeps the fully open line on screen for timeBetweenShows real seconds.
        yield return new WaitForSecondsRealtime(timeBetweenShows);
    }
    IEnumerator HideCurrentLine ()
    {
        currentLineStatus = lineStatus.hiding;
        float currTime = 0;
        Vector3 tempScale = new Vector3(1, 0, 1);
        while (currTime < 1)
        {
            currTime += .02f;
            yield return new WaitForSecondsRealtime(.02f);

            // This mirrors the show curve: y scale falls from about 1 to 0 over roughly 50 steps,
            // then is set to exactly 0.
            tempScale.y = shrinkShowTime * (1 - currTime) / shrinkShowTime;
            textLines[currentLineIndex].transform.localScale = tempScale;
        }
        tempScale.y = 0;
        textLines[currentLineIndex].transform.localScale = tempScale;

        yield return null;
    }
    IEnumerator HidingLine ()
    {
        currentLineStatus = lineStatus.hidden;
        // Waits one frame before LineUpdater starts showing the next line.
        yield return null;
    }


}
