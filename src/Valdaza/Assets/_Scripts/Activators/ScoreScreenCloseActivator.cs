/*
 * Tries to fire the activatables each time ScoreSheetManager reports the score screen closed,
 * listening only while enabled.
 */
using UnityEngine;

public class ScoreScreenCloseActivator : Activator
{
	private void OnEnable()
	{
		ScoreSheetManager.scoreScreenClosed += ScoreSheetManager_scoreScreenClosed;
	}

	private void OnDisable()
	{
		ScoreSheetManager.scoreScreenClosed -= ScoreSheetManager_scoreScreenClosed;
	}

	private void ScoreSheetManager_scoreScreenClosed()
	{
		TryActivateActivatables();
	}
}
