/*
 * Plays a timeline cutscene, chosen by the current player character, unless a saved game is being
 * continued. When it plays, player controls and pausing are blocked, and the blocks are lifted
 * when the director stops or this component is disabled. Start either hides the canvas or starts
 * PlayCinematic, which waits, activates and plays the director, and then subscribes to its stop.
 * Pause events pause or resume the same director that GetCorrectDirector returns. Director_Stopped
 * hides subtitles, unsubscribes and releases the blocks, and it is also called from OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class Cinematic : MonoBehaviour
{
	public float startingDelay = 0f;
	public PlayableDirector defaultDirector;
	public PlayableDirector liamDirector, sophiaDirector;
	public GameObject cinematicCanvas;

	[Tooltip("Disable all player controls during the cinematic")]
	public bool disableControlsDuring = true;
	[Tooltip("Disable pausing during the cinematic")]
	public bool disablePauseDuring = true;

	private void OnEnable()
	{
		PauseManager.pauseEvent += PauseManager_pauseEvent;
	}

	private void OnDisable()
	{
		PauseManager.pauseEvent -= PauseManager_pauseEvent;
		// Stop cleanup runs on every disable, even if the cinematic never played or already
		// finished, so the control and pause blocks made with this component are released.
		Director_Stopped(GetCorrectDirector());
	}

	private void PauseManager_pauseEvent(bool paused)
	{
		PlayableDirector director = GetCorrectDirector();
		if (director != null)
		{
			if (paused)
			{
				director.Pause();
			}
			else
			{
				director.Resume();
			}
		}
	}

	void Start ()
    {
		// Continuing a save skips the cinematic and hides its canvas; every other start plays it.
		if (Singleton<SaveManager>.instance_Initialised && Singleton<SaveManager>.instance.continueGame)
		{
			if (cinematicCanvas != null)
			{
				cinematicCanvas.gameObject.SetActive(false);
			}
		}
		else
		{
			StartCoroutine(PlayCinematic());
		}
    }

	IEnumerator PlayCinematic()
	{
		if (startingDelay > 0)
		{
			yield return new WaitForSeconds(startingDelay);
		}

		PlayableDirector director = GetCorrectDirector();
		if (director != null)
		{
			director.gameObject.SetActive(true);
			// Waits half a second after activating the director's GameObject before Play, so
			// startingDelay 2 gives 2.5 s from Start to Play.
			yield return new WaitForSeconds(0.5f);

			director.Play();
			// Director_Stopped removes this subscription again.
			director.stopped += Director_Stopped;
		}

		// Blocking happens only after both waits, so the player can still move and pause during
		// startingDelay plus 0.5 s; it also happens when no director was found.
		if (disableControlsDuring)
		{
			Singleton<ControlManager>.instance.DisableAllPlayerControls(this);
		}
		if (disablePauseDuring)
		{
			Singleton<PauseManager>.instance.BlockPause(this);
		}
	}

	/// <summary>
	/// Falls back to defaultDirector when there is no PlayerManager instance, when the character is
	/// neither Liam nor Sophia, or when that character's director is unassigned; e.g. Sophia with
	/// sophiaDirector null gets defaultDirector.
	/// </summary>
	private PlayableDirector GetCorrectDirector()
	{
		if (Singleton<PlayerManager>.instance != null)
		{
			switch (Singleton<PlayerManager>.instance.playerCharacter)
			{
				case PlayerManager.Character.Liam:
					if (liamDirector != null)
					{
						return liamDirector;
					}
					break;
				case PlayerManager.Character.Sophia:
					if (sophiaDirector != null)
					{
						return sophiaDirector;
					}
					break;
			}
		}

		return defaultDirector;
	}

	/// <summary>
	/// Serves as the stopped handler and as the OnDisable cleanup, where obj may be null; the
	/// enable and unblock calls are skipped when their singleton isn't initialised.
	/// </summary>
	private void Director_Stopped(PlayableDirector obj)
	{
		if (SubtitleManager.instance != null)
		{
			SubtitleManager.instance.HideSubtitle(true);
		}

		if (obj != null)
		{
			obj.stopped -= Director_Stopped;
		}
		if (disableControlsDuring && Singleton<ControlManager>.instance_Initialised)
		{
			Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
		}
		if (disablePauseDuring && Singleton<PauseManager>.instance_Initialised)
		{
			Singleton<PauseManager>.instance.UnblockPause(this);
		}
	}
}
