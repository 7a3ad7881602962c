/*
 * Unity components that save and restore scene state as JSON through the SaveManager singleton,
 * plus menu components that start a new game and triggers that create checkpoints. Saveable
 * registers itself with SaveManager in play mode, and each subclass extends SaveMe and LoadMe by
 * calling the base method first and then adding or reading its own short keys. The key strings
 * written in SaveMe must match the ones read in LoadMe. Every value is stored as a string, and
 * booleans use small flags such as "t"/"f", "Y"/"N" or "tr"/"fa". The two new-game components show
 * a confirmation dialog through manageModalPanel when checkpoint data exists, subscribe to its
 * confirmOptionSelected event for the answer, and unsubscribe once it arrives or when they are
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CMSimpleJSON;
using System;

[ExecuteInEditMode]
public class Saveable : MonoBehaviour 
{
    static Dictionary<string, Saveable> allGuids = new Dictionary<string, Saveable>();

    /// <summary>
    /// Written into every saved entry and compared on load, but only the restored name depends on a
    /// match.
    /// </summary>
    [SerializeField]
    public string uniqueId;

    
    //on scene load, register for a load callback
    public virtual void Start () 
	{
        // ExecuteInEditMode makes Start run in the editor too, and returning here keeps edit-mode
        // instances from registering with SaveManager.
        if (!Application.isPlaying) 
        {
            return;
        }

        // Subclasses that override Start must call base.Start, or they never register and are
        // never saved or loaded.
        Singleton<SaveManager>.instance.RegisterSaveable(this);
	}
    
    ///<summary>Load the JSON data into this instance.</summary>
    public virtual void LoadMe(JSONNode loadedData)
    {
        // Only the name is gated on a matching uniqueId; the subclass overrides still apply their
        // own keys after this returns, whether or not the ids matched.
        if (loadedData["uniqueId"] == this.uniqueId)
        {
            this.name = loadedData["name"];
        }
    }

    /// <summary>
    /// Returns a fresh object holding name and uniqueId, which subclasses extend with their own
    /// keys before returning it.
    /// </summary>
    public virtual JSONClass SaveMe()
    {
        var JSONData = new JSONClass() 
        {
            ["name"] = this.name,
            ["uniqueId"] = this.uniqueId
        };

        string Debug = JSONData.ToString();

        return JSONData;
    }
}

/// <summary>
/// Guarantees a ScentObject on the same GameObject, so the GetComponent fallback in Start finds
/// one.
/// </summary>
[RequireComponent(typeof(ScentObject))]
public class ScentObjectSavable : Saveable 
{
    public ScentObject myScentObj;

    [Tooltip("Interactable collider.\nOnly use if you intend to force a local \"known\" state!")]
    public Collider myCollider;

    public override void Start()
    {
        base.Start();

        // Falls back to the sibling ScentObject when none was assigned in the inspector.
        if(myScentObj == null)
        {
            myScentObj = this.GetComponent<ScentObject>();
        }
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        try
        {
            if(myCollider != null)
            {
                // The collider is enabled first, so only an explicit "N" disables it; a missing
                // key or any other value leaves it enabled.
                myCollider.enabled = true;

                Debug.Log("SCENTLOAD: COL: "+ loadedData["colEnab"].Value);
                if (loadedData["colEnab"].Value == "N")
                {
                    myCollider.enabled = false;
                }
            }

            // ResumeMyScent runs on every load, whether or not a collider is assigned.
            if(myScentObj != null)
            {
                myScentObj.ResumeMyScent();
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public override JSONClass SaveMe()
    {
        JSONClass jsonToReturn = base.SaveMe();

        try
        {
            if (myCollider!=null) 
            {
                // Defaults to "Y" and switches to "N" only for a disabled collider; without an
                // assigned collider the key is not written, and LoadMe ignores it as well.
                jsonToReturn["colEnab"] = "Y";
                if(myCollider.enabled == false)
                {
                    jsonToReturn["colEnab"] = "N";
                }

                Debug.Log("SCENTSAVE: COL: " + jsonToReturn["colEnab"].Value);
            }
        }
        catch (Exception e)
        {
            throw e;
        }

        return jsonToReturn;
    }
}

public class ScumsnoutSmashableObstacleSaveable : Saveable 
{
    public bool debug;
    public Scumsnout_SmashableObstacle myObstacle;

    public override void Start()
    {
        base.Start();
    }

    public override JSONClass SaveMe()
    {
        JSONClass jsonToReturn = base.SaveMe();

        try
        {
            // Writes "ce" for the obstacle's collider state, "e" for whether the obstacle
            // component is enabled and "hr" for its hits remaining as a decimal string.
            if(myObstacle != null)
            {
                if(myObstacle.myColldier != null)
                {
                    jsonToReturn["ce"] = myObstacle.myColldier.enabled ? "t" : "f";
                }
                jsonToReturn["e"] = myObstacle.enabled ? "t" : "f";

                jsonToReturn["hr"] = myObstacle.hitsRemaining.ToString();

            }
        }
        catch (Exception e)
        {
            throw e;
        }

        return jsonToReturn;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        try
        {
            if(myObstacle != null)
            {
                if (myObstacle.myColldier != null)
                {
                    // Any value other than "t", including a missing key, disables the collider.
                    myObstacle.myColldier.enabled = loadedData["ce"].Value == "t";
                }
                // As with the collider, a missing "e" key leaves the obstacle component disabled.
                myObstacle.enabled = loadedData["e"].Value == "t";

                int hitpoints = -1;
                // A missing or non-numeric "hr" fails the parse and keeps the current
                // hitsRemaining; for example "3" sets it to 3.
                if (int.TryParse(loadedData["hr"].Value, out hitpoints))
                {
                    myObstacle.hitsRemaining = hitpoints;
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}

public class SpyglassSnowTargetSaveable : Saveable
{
    public SpyglassSnowTarget mySnowTarget;
    
    public override JSONClass SaveMe()
    {
        JSONClass jsonToReturn = base.SaveMe();

        try
        {
            if (mySnowTarget != null)
            {
                // Stores "tr" for an enabled target and "fa" otherwise, and LoadMe checks only for
                // "tr".
                if(mySnowTarget.enabled)
                {
                    jsonToReturn["enabled"] = "tr";
                }
                else
                {
                    jsonToReturn["enabled"] = "fa";
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }

        return jsonToReturn;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        try
        {
            if(mySnowTarget != null && loadedData != null)
            {
                // Anything but "tr", including a missing key, disables the target.
                mySnowTarget.enabled = loadedData["enabled"].Value == "tr";
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}


public class StartNewSave : MonoBehaviour 
{
    public Button myButton;
    public LoadScene loader;
    [Tooltip("If true, use starting scene from SaveManager instead")]
    public bool overrideLoader = true;

    public CharacterSetBehavior characterSetBehavior;
    /// <summary>
    /// SetNone, SetSophia and SetLiam start the game at once with that character; Select only shows
    /// the selection panel, and the game starts when SelectSophia or SelectLiam is called.
    /// </summary>
    public enum CharacterSetBehavior
    {
        SetNone,
        SetSophia,
        SetLiam,
        Select
    }

    public GameObject characterSelectPanel;
    public Selectable defaultCharacterSelectSelectable;

    /// <summary>
    /// Drops a pending dialog subscription so a later answer does not reach this disabled
    /// component; removing a handler that was never added has no effect.
    /// </summary>
    void OnDisable()
    {
        manageModalPanel .confirmOptionSelected -= ManageModalPanel_confirmOptionSelected;
    }

    /// <summary>
    /// A confirmed answer with the checkbox ticked wipes persistent progress before starting; a
    /// cancelled answer starts nothing and returns UI selection to myButton.
    /// </summary>
    void ManageModalPanel_confirmOptionSelected(bool confirmed, bool optionalConfirmed)
    {
        if(confirmed)
        {
            if(optionalConfirmed)
            {
                Singleton<SaveManager>.instance.ClearPersistentProgress();
            }

            SetCharacter();
        }
        else
        {
            myButton.Select();
        }

        // The handler unsubscribes itself, so each dialog answer is handled at most once.
        manageModalPanel.confirmOptionSelected -= ManageModalPanel_confirmOptionSelected;
    }

    public void StartNewGame()
    {
        ClearingPersistentDataCheck();
    }

    void ClearingPersistentDataCheck()
    {
        // The dialog appears only when both checkpoint data and the modal panel exist; otherwise
        // the game starts directly and persistent progress is left untouched.
        if(Singleton<SaveManager>.instance.HasCheckpointData() && manageModalPanel.Instance() != null)
        {
            manageModalPanel.Instance().DisplayConfirmOptionWithCheckbox("Warning", "If you start a new game, your current game progress will be overwritten.", "Reset All Progress", false);
            // Subscribing right after showing the dialog means the answer arrives later through
            // ManageModalPanel_confirmOptionSelected instead of in this call.
            manageModalPanel.confirmOptionSelected += ManageModalPanel_confirmOptionSelected;
        }
        else
        {
            SetCharacter();
        }
    }

    void SetCharacter()
    {
        switch(characterSetBehavior)
        {
            // Every defined enum value has its own case, so this branch does nothing.
            default:
                {
                    break;
                }
            case CharacterSetBehavior.SetNone:
                {
                    StartNewGame(PlayerManager.Character.None);
                    break;
                }
            case CharacterSetBehavior.SetSophia:
                {
                    StartNewGame(PlayerManager.Character.Sophia);
                    break;
                }
            case CharacterSetBehavior.SetLiam:
                {
                    StartNewGame(PlayerManager.Character.Liam);
                    break;
                }
            case CharacterSetBehavior.Select:
                {
                    ShowCharacterSelection();
                    break;
                }
        }
    }

    void ShowCharacterSelection()
    {
        if(characterSelectPanel != null)
        {
            characterSelectPanel.SetActive(true);
        }

        if(defaultCharacterSelectSelectable != null)
        {
            defaultCharacterSelectSelectable.Select();
        }
    }

    public void SelectSophia()
    {
        StartNewGame(PlayerManager.Character.Sophia);
    }

    public void SelectLiam()
    {
        StartNewGame(PlayerManager.Character.Liam);
    }

    /// <summary>
    /// Resets the save flags and unpersistent progress, sets InvertMouseY to 0, stores the
    /// character, and only then picks the scene and loads it.
    /// </summary>
    void StartNewGame(PlayerManager.Character character)
    {
        Singleton<SaveManager>.instance.continueGame = false;
        Singleton<SaveManager>.instance.ClearAllUnpersistentProgress();
        Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.InvertMouseY, 0);
        Singleton<PlayerManager>.instance.playerCharacter = character;

        // With overrideLoader set, the loader's own levelName is replaced by
        // SaveManager.startingScene before loading.
        if (overrideLoader)
        {
            loader.levelName = Singleton<SaveManager>.instance.startingScene;
        }
        loader.LoadMyScene();
    }
}

public class StartNewSave_Demo : MonoBehaviour
{
    public Button myButton;
    public LoadScene loader;
    [Tooltip("If true, use starting scene from SaveManager instead")]
    public bool overrideLoader = true;

    public bool setSophia;

    /// <summary>
    /// Decides whether StartTheNewSave also clears persistent progress; StartNewGame and the dialog
    /// handler set it before each start.
    /// </summary>
    private bool clearPersistentOnStart = true;

    void OnDisable()
    {
        manageModalPanel.confirmOptionSelected -= ManageModalPanel_confirmOptionSelected;
    }

    void ManageModalPanel_confirmOptionSelected(bool confirmed, bool optionalConfirmed)
    {
        if(confirmed)
        {
            // Copies the checkbox into the flag before starting, so an unticked box keeps
            // persistent progress and a ticked one clears it inside StartTheNewSave.
            clearPersistentOnStart = optionalConfirmed;
            StartTheNewSave();

            if(optionalConfirmed)
            {
                Singleton<SaveManager>.instance.ClearPersistentProgress();

                if(setSophia)
                {
                    Singleton<PlayerManager>.instance.playerCharacter = PlayerManager.Character.Sophia;
                }
            }
        }
        else
        {
            myButton.Select();
        }

        manageModalPanel.confirmOptionSelected -= ManageModalPanel_confirmOptionSelected;
    }

    public void StartNewGame()
    {
        if (Singleton<SaveManager>.instance.HasCheckpointData() && manageModalPanel.Instance() != null)
        {
            manageModalPanel.Instance().DisplayConfirmOptionWithCheckbox("Warning", "If you start a new game, your current game progress will be overwritten.", "Reset All Progress", false);
            manageModalPanel.confirmOptionSelected += ManageModalPanel_confirmOptionSelected;
        }
        else
        {
            // Without the dialog, persistent progress is always cleared along with the rest.
            clearPersistentOnStart = true;
            StartTheNewSave();
        }
    }

    void StartTheNewSave()
    {
        Singleton<SaveManager>.instance.continueGame = false;
        Singleton<SaveManager>.instance.ClearAllUnpersistentProgress();
        if (clearPersistentOnStart)
        {
            Singleton<SaveManager>.instance.ClearPersistentProgress();
        }

        // The demo never offers a choice and starts as Sophia when setSophia is set, otherwise
        // with no character.
        if (!setSophia)
        {
            Singleton<PlayerManager>.instance.playerCharacter = PlayerManager.Character.None;
        }
        else
        {
            Singleton<PlayerManager>.instance.playerCharacter = PlayerManager.Character.Sophia;
        }

        if (overrideLoader)
        {
            loader.levelName = Singleton<SaveManager>.instance.startingScene;
        }
        loader.LoadMyScene();
    }
}


public class StoneButtonPuzzleSaveable : Saveable
{
    public StonePuzzleManager myStonePuzzleManager;

    public override JSONClass SaveMe()
    {
        JSONClass jsonToReturn = base.SaveMe();

        try
        {
            if (myStonePuzzleManager != null)
            {
                // Saves "pbc" as the stone count, one "pb_i_isUp" flag per stone and a "complete"
                // flag; three stones give pbc "3" and keys pb_0_isUp to pb_2_isUp.
                int count = myStonePuzzleManager.myStones.Count;
                jsonToReturn["pbc"] = count.ToString();

                for (int i = 0; i < count; i++)
                {
                    jsonToReturn["pb_" + i + "_isUp"] = myStonePuzzleManager.myStones[i].inUpPosition ? "t" : "f";
                }

                jsonToReturn["complete"] = myStonePuzzleManager.puzzleComplete ? "t" : "f";
            }
        }
        catch (Exception e)
        {
            throw e;
        }

        return jsonToReturn;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        try
        {
            if (myStonePuzzleManager != null)
            {
                bool hasDiscrepancy = false;

                // The loop follows the saved count and indexes myStones directly, so the scene
                // needs at least as many stones as were saved, or indexing past the end throws.
                int count = loadedData["pbc"].AsInt;
                for(int i = 0; i < count; i++)
                {
                    if (loadedData["pb_" + i + "_isUp"].Value == "t")
                    {
                        myStonePuzzleManager.myStones[i].ForceUpPosition();
                    }
                    else
                    {
                        myStonePuzzleManager.myStones[i].ForceDownPosition();
                    }

                    // A stone counts as a discrepancy when its loaded position differs from its
                    // startUp position.
                    if (myStonePuzzleManager.myStones[i].inUpPosition != myStonePuzzleManager.myStones[i].startUp)
                    {
                        hasDiscrepancy = true;
                    }
                }

                if (myStonePuzzleManager.resetButton != null)
                {
                    // The reset button is raised when any stone is off its start position and
                    // lowered otherwise; with stones starting up,up and loaded up,down, it ends up
                    // raised.
                    if (hasDiscrepancy)
                    {
                        myStonePuzzleManager.resetButton.ForceUpPosition();
                    }
                    else
                    {
                        myStonePuzzleManager.resetButton.ForceDownPosition();
                    }
                }

                if(myStonePuzzleManager != null)
                {
                    myStonePuzzleManager.puzzleComplete = loadedData["complete"].Value == "t";
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}

public class TimelineSaveable : Saveable 
{
    public bool debug;
    public bool evaluateOnLoad = true;
    public List<UnityEngine.Playables.PlayableDirector> myTimelines;

    public override JSONClass SaveMe()
    {
        JSONClass jsonToReturn = base.SaveMe();

        try
        {
            if(myTimelines != null)
            {
                // Keys "time_i" and "playing_i" follow list position, so reordering myTimelines
                // applies saved state to different directors.
                for(int i = 0; i < myTimelines.Count; i++)
                {
                    if(myTimelines[i] != null)
                    {
                        jsonToReturn["time_"+i] = myTimelines[i].time.ToString();
                        jsonToReturn["playing_" + i] = myTimelines[i].state == UnityEngine.Playables.PlayState.Playing ? "t" : "f";

                        if(debug)
                        {
                            Debug.LogFormat(this, "Saving timeline {0}.\nTime: {1}\nCurrent State: {2}", myTimelines[i].name, myTimelines[i].time, myTimelines[i].state);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }

        return jsonToReturn;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        try
        {
            if(myTimelines != null)
            {
                for (int i = 0; i < myTimelines.Count; i++)
                {
                    if (myTimelines[i] != null)
                    {
                        double timeToSet;
                        // A missing or unparsable time keeps the director's current time.
                        if(double.TryParse(loadedData["time_" + i].Value, out timeToSet))
                        {
                            myTimelines[i].time = timeToSet;
                        }

                        // Any value other than "t", including a missing key, pauses the director.
                        if (loadedData["playing_" + i].Value == "t")
                        {
                            myTimelines[i].Play();
                        }
                        else
                        {
                            myTimelines[i].Pause();
                        }

                        // Evaluate applies the timeline at the restored time right away; inactive
                        // directors are skipped.
                        if(evaluateOnLoad && myTimelines[i].gameObject.activeInHierarchy)
                        {
                            myTimelines[i].Evaluate();
                        }

                        if(debug)
                        {
                            // After a failed parse, timeToSet is 0 from TryParse, so the logged
                            // time may differ from the director's actual time.
                            Debug.LogFormat(this, "Loading timeline {0}.\nTime: {1}\nWas Playing: {2}\nEvaluateOnLoad: {3}", myTimelines[i].name, timeToSet, loadedData["playing_" + i].Value == "t", evaluateOnLoad);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}

public class TriggerCheckpoint : MonoBehaviour 
{
    void OnTriggerEnter(Collider other)
    {
        // Every entry by a collider tagged "Player" creates a checkpoint, including repeated
        // entries into the same trigger.
        if (other.tag == "Player")
        {
            Singleton<SaveManager>.instance.CreateCheckpoint(false);
        }
    }
}

public class TriggerCheckpointOnEnable : MonoBehaviour
{
    /// <summary>
    /// OnEnable runs each time the object becomes active, so re-enabling it creates another
    /// checkpoint.
    /// </summary>
    void OnEnable()
    {
        Singleton<SaveManager>.instance.CreateCheckpoint(false);
    }
}
