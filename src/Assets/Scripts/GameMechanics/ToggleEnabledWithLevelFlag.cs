/*
 * Shows one group of objects and hides another whenever a named level flag equals the desired
 * value, and reverses this when it doesn't. The level manager's flag event keeps this in sync
 * while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleEnabledWithLevelFlag : MonoBehaviour
{
    public string flagKey;
    public int desiredValue;

    public List<GameObject> objectsEnabledWhenKeyMatches;
    public List<GameObject> objectsDisabledWhenKeyMatches;

    private void OnEnable()
    {
        LevelManager.levelFlagUpdate += LevelFlagUpdated;
    }

    private void OnDisable()
    {
        LevelManager.levelFlagUpdate -= LevelFlagUpdated;
    }

    private void Start()
    {
        // Applies the flag's current value at start, so the objects are correct before any update
        // event arrives.
        ToggleActiveObjects(Singleton<LevelManager>.instance.GetLevelFlag(flagKey) == desiredValue);
    }

    private void LevelFlagUpdated(string updatedFlag, int updatedValue)
    {
        // The event carries every flag change, so changes to other keys are ignored.
        if (updatedFlag == flagKey)
        {
            ToggleActiveObjects(updatedValue == desiredValue);
        }
    }

    private void ToggleActiveObjects(bool flagMatch)
    {
        Debug.Log("ToggleEnabledWithLevelFlag.ToggleActiveObjects(" + flagMatch + ")", this);
        foreach (GameObject go in objectsEnabledWhenKeyMatches)
        {
            go.SetActive(flagMatch);
        }

        foreach (GameObject go in objectsDisabledWhenKeyMatches)
        {
            go.SetActive(!flagMatch);
        }
    }
}
