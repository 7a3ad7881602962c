using UnityEngine;
using UnityEngine.UI;

// Shows the wayglass overlay (ring and lens) while a spyglass or wayglass view is in use, switching it behind a screen fade when asked.
public class SpyglassManager : Singleton<SpyglassManager>
{
    public GameObject wayglassGUI;
    public Image ringImage;
    public Image lensImage;
    public Transform targetTransform;
    public bool activeState;
    public float fadeTime = 0.25f;

    private bool pendingState;
    private bool waitingForFade;

    private void OnEnable()
    {
        ScreenFade.fadeEvent += ScreenFade_fadeEvent;
    }

    private void OnDisable()
    {
        ScreenFade.fadeEvent -= ScreenFade_fadeEvent;
    }

    private void ScreenFade_fadeEvent(ScreenFade.FadeStatus status)
    {
        if (waitingForFade && status == ScreenFade.FadeStatus.FadedOut)
        {
            waitingForFade = false;
            SetGUIState(pendingState);
        }
    }

    public void ChangeState(bool newState, bool useScreenFade)
    {
        if (useScreenFade && ScreenFade.instance != null)
        {
            pendingState = newState;
            waitingForFade = true;
            ScreenFade.TransitionFade(fadeTime, 0f, fadeTime);
        }
        else
        {
            waitingForFade = false;
            SetGUIState(newState);
        }
    }

    // After a checkpoint reset the overlay shows only while the view's camera is still live.
    public void UpdateSpyglassActiveState()
    {
        waitingForFade = false;
        SetGUIState(targetTransform != null && targetTransform.gameObject.activeInHierarchy);
    }

    public void UpdateWayglassRingGraphic(Sprite newSprite)
    {
        if (ringImage != null)
        {
            ringImage.sprite = newSprite;
        }
    }

    public void UpdateWayglassLensGraphic(Sprite newSprite)
    {
        if (lensImage != null)
        {
            lensImage.sprite = newSprite;
        }
    }

    private void SetGUIState(bool newState)
    {
        activeState = newState;
        if (wayglassGUI != null)
        {
            wayglassGUI.SetActive(newState);
        }
    }
}
