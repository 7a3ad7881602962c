/*
 * Holds one objective's runtime state (active, showing, complete, failed, current stage) and its
 * per-stage target transforms and icons. ObjectiveManager reads and changes this state. myData
 * selects the current stage's data, and CanDisplay decides whether that stage's icons are visible.
 */
using CMSimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Objective
{
    [ShowOnly]
    [SerializeField]
    private bool showing = true;
    [HideInInspector]
    public string animationName;

    public ObjectiveManager.ObjectiveData myData
    {
        get
        {
            if (objectiveData != null && objectiveData.Count > 0)
            {
                // The stage index is clamped to the last entry. With 3 stages and currentStage 5,
                // index 2 is used.
                return objectiveData[Mathf.Min(currentStage, objectiveData.Count - 1)];
            }
            else
            {
                return null;
            }
        }
    }
    public int id;
    [ShowOnly]
    [SerializeField]
    private bool active;
    public bool optional;
    [ShowOnly]
    public bool complete;
    [ShowOnly]
    public bool persistentComplete;
    [ShowOnly]
    public bool failed;
    /// <summary>
    /// Nothing here limits this to the stage count; myData clamps it when reading.
    /// </summary>
    public int currentStage;

    public List<ObjectiveManager.ObjectiveData> objectiveData;

    public bool Animate()
    {
        bool result = true;
        Animator anim;
        // Stops at the first icon without an Animator and returns false. Icons before it have
        // already been told to play.
        for (int i = 0; i < objectiveData[currentStage].iconPrefabs.Count; i++)
        {
            anim = objectiveData[currentStage].iconPrefabs[i].GetComponent<Animator>();
            if (anim != null)
            {
                anim.Play(animationName);
            }
            else
            {
                result = false;
                break;
            }
        }
        return result;
    }

    public bool CanDisplay()
    {
        return active && showing && !complete && !failed;
    }

	public bool PrefabsUninitialized()
	{
		// True only when the current stage has a target list but no icons yet. That is the signal
		// for RenderIcon to create them.
		return myData != null && (myData.iconPrefabs == null || myData.iconPrefabs.Count == 0) && myData.myTransforms != null;
	}

    public bool GetActive() {return active;}
    public void SetActive(bool value) {active = value;}
    public bool GetShowing() {return showing;}
    public void SetShowing(bool value) {showing = value;}
}
