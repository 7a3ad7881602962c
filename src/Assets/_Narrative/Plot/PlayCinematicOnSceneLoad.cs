using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class PlayCinematicOnSceneLoad : MonoBehaviour
{
    // Cinematics are playing before the player can see them, play after delay adds more cinematic hype + lets the player know this isn't ambient animation.

    public PlayableDirector playMe;

    void OnEnable()
    {
        // The handler fires for every scene load, additive loads included.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneLoaded;
    }

    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneLoaded;
    }

    void SceneLoaded(UnityEngine.SceneManagement.Scene theScene, UnityEngine.SceneManagement.LoadSceneMode loadMode)
    {
        // Each load starts a separate ten-second wait, so several loads play the cinematic several
        // times.
        StartCoroutine("PlayCinematicAfterDelay", 10f);
    }

    IEnumerator PlayCinematicAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        playMe.Play();
    }
}
