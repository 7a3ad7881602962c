/*
 * Keeps one screen fade for the game. Static calls run fade-out, optional scene load, hold and
 * fade-in sequences on the single instance, and Fade animates the static FadeColor. Run tracks the
 * active coroutine, so the plain calls are dropped while one runs and the Force variants replace
 * it. Listeners hear progress through fadeEvent and, at the end of each fade, through shoutStatus.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// The full-screen fade between scenes and around transitions; it lives in the Managers scene.
public class ScreenFade : MonoBehaviour
{
    public enum FadeStatus { FadingOut, FadedOut, FadingIn, FadedIn }

    public delegate void FadeEvent(FadeStatus status);
    public static event FadeEvent fadeEvent;

    public delegate void ShoutStatus(bool faded);
    public static event ShoutStatus shoutStatus;

    public static ScreenFade instance;

    // The colour over the screen; its alpha is how far the screen is faded.
    public static Color FadeColor = new Color(0f, 0f, 0f, 0f);

    public float defaultFadeTime = 0.5f;

    private Coroutine currentFade;

    private void Awake()
    {
        // A second copy destroys its own object, so instance keeps pointing at the first.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    private bool fading
    {
        get { return currentFade != null; }
    }

    public static void TransitionFade(float fadeOutTime, float holdTime)
    {
        // With two times given, the fade-in reuses the fade-out time and the colour is black.
        TransitionFade(fadeOutTime, holdTime, fadeOutTime, Color.black);
    }

    public static void TransitionFade(float fadeOutTime, float holdTime, Color color)
    {
        TransitionFade(fadeOutTime, holdTime, fadeOutTime, color);
    }

    public static void TransitionFade(float fadeOutTime, float holdTime, float fadeInTime)
    {
        TransitionFade(fadeOutTime, holdTime, fadeInTime, Color.black);
    }

    public static void TransitionFade(float fadeOutTime, float holdTime, float fadeInTime, Color color)
    {
        // A request made while a fade runs is dropped, not queued.
        if (instance == null || instance.fading)
        {
            return;
        }
        instance.Run(instance.Transition(fadeOutTime, holdTime, fadeInTime, color, null));
    }

    // Starts the transition even when another fade is running.
    public static void ForceTransitionFade(float fadeOutTime, float holdTime, float fadeInTime, Color color)
    {
        if (instance == null)
        {
            return;
        }
        instance.Run(instance.Transition(fadeOutTime, holdTime, fadeInTime, color, null));
    }

    public static void LoadLevel(string levelName)
    {
        // Without a fader the scene still loads, just with no fade.
        if (instance == null)
        {
            SceneManager.LoadScene(levelName);
            return;
        }
        if (instance.fading)
        {
            return;
        }
        // With the defaults this is 0.5 s out, the load, no hold, then 0.5 s in.
        instance.Run(instance.Transition(instance.defaultFadeTime, 0f, instance.defaultFadeTime, Color.black, levelName));
    }

    // Loads the level even when another fade is running.
    public static void LoadForcedLevel(string levelName)
    {
        if (instance == null)
        {
            SceneManager.LoadScene(levelName);
            return;
        }
        instance.Run(instance.Transition(instance.defaultFadeTime, 0f, instance.defaultFadeTime, Color.black, levelName));
    }

    public void ForceFadeOut(float time)
    {
        // Run stops whatever fade is running, so the new one starts from the alpha the old one
        // left behind.
        Run(Fade(1f, time, Color.black));
    }

    public void ForceFadeIn(float time)
    {
        Run(Fade(0f, time, FadeColor));
    }

    private void Run(IEnumerator routine)
    {
        if (currentFade != null)
        {
            StopCoroutine(currentFade);
        }
        // The wrapper clears currentFade when the routine ends, which is what makes fading false
        // again.
        currentFade = StartCoroutine(RunAndClear(routine));
    }

    private IEnumerator RunAndClear(IEnumerator routine)
    {
        yield return routine;
        currentFade = null;
    }

    private IEnumerator Transition(float fadeOutTime, float holdTime, float fadeInTime, Color color, string levelName)
    {
        yield return Fade(1f, fadeOutTime, color);

        if (levelName != null)
        {
            // The wait is skipped when no operation comes back.
            AsyncOperation load = SceneManager.LoadSceneAsync(levelName);
            if (load != null)
            {
                yield return load;
            }
        }

        float held = 0f;
        // The hold is counted in unscaled time, and a holdTime of 0 skips the loop.
        while (held < holdTime)
        {
            held += Time.unscaledDeltaTime;
            yield return null;
        }

        yield return Fade(0f, fadeInTime, color);
    }

    // Moves the fade's alpha to the target over the time (unscaled, so it runs while paused), announcing each status.
    private IEnumerator Fade(float targetAlpha, float time, Color color)
    {
        // A target of 1 counts as fading out and a target of 0 as fading in.
        bool fadingOut = targetAlpha > 0.5f;
        Announce(fadingOut ? FadeStatus.FadingOut : FadeStatus.FadingIn);

        // Starting from the current alpha lets an interrupted fade continue smoothly: from 0.4
        // toward 1 over 0.5 s, after 0.25 s the alpha is 0.7.
        float startAlpha = FadeColor.a;
        float elapsed = 0f;
        while (elapsed < time)
        {
            elapsed += Time.unscaledDeltaTime;
            FadeColor = new Color(color.r, color.g, color.b, Mathf.Lerp(startAlpha, targetAlpha, Mathf.Clamp01(elapsed / time)));
            yield return null;
        }
        // Sets the exact target even when time is 0 and the loop never ran.
        FadeColor = new Color(color.r, color.g, color.b, targetAlpha);

        Announce(fadingOut ? FadeStatus.FadedOut : FadeStatus.FadedIn);
        if (shoutStatus != null)
        {
            // Passes true after a fade out and false after a fade in.
            shoutStatus(fadingOut);
        }
    }

    private static void Announce(FadeStatus status)
    {
        if (fadeEvent != null)
        {
            fadeEvent(status);
        }
    }
}
