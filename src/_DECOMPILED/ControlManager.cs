/*
 * Tracks which player control categories are allowed by keeping, for each ControlType, a list of
 * MonoBehaviours currently blocking it, and mirrors the result into a bool list indexed by the
 * enum's value. Callers disable categories by adding themselves as blockers and re-enable them by
 * removing themselves, so a category comes back only once its blocker list is empty. The Force
 * methods clear lists no matter who added the entries. Each enable or disable call raises the
 * matching static event with the requested types, and IsPlayerControlEnabled combines the stored
 * flag with the pause state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GCC;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ControlManager : Singleton<ControlManager>
{
    /// <summary>
    /// Members take the default values 0 to 8 in order, and those values index
    /// playerControlsEnabled; the switches below have no default branch, so a member without its
    /// own case is ignored by them.
    /// </summary>
    public enum ControlType
    {
        Movement, 
        Camera, 
        Interaction, 
        Mobility, 
        Tools, 
        Notebook, 
        Grouping, 
        Lantern, 
        ActiveSense
    }

    public delegate void DisablePlayerControlDelegate(params ControlType[] types);
    public delegate void EnablePlayerControlDelegate(params ControlType[] types);

    [SerializeField]
    private bool debug;
    [SerializeField]
    private List<bool> playerControlsEnabled;
    [SerializeField]
    private List<MonoBehaviour> movementBlockers, cameraBlockers, interactionBlockers, mobilityBlockers, toolBlockers, notebookBlockers, groupingBlockers, lanternBlockers, activeSenseBlockers;
    /// <summary>
    /// Subscribers receive exactly the types passed to the enable or disable call, not only the
    /// types whose state changed.
    /// </summary>
    public static event DisablePlayerControlDelegate disablePlayerControl;
    public static event EnablePlayerControlDelegate enablePlayerControl;

    protected ControlManager() { }
    protected override void Awake()
    {
        base.Awake();
        // Starts with every category enabled; the count comes from the enum's names, so there is
        // one slot per member, nine here.
        playerControlsEnabled = new List<bool>();
        for (int i = 0; i < Enum.GetNames(typeof(ControlType)).Length; i++)
            playerControlsEnabled.Add(true);

        movementBlockers = new List<MonoBehaviour>();
        cameraBlockers = new List<MonoBehaviour>();
        interactionBlockers = new List<MonoBehaviour>();
        mobilityBlockers = new List<MonoBehaviour>();
        toolBlockers = new List<MonoBehaviour>();
        notebookBlockers = new List<MonoBehaviour>();
        groupingBlockers = new List<MonoBehaviour>();
        lanternBlockers = new List<MonoBehaviour>();
        activeSenseBlockers = new List<MonoBehaviour>();
    }
    private void OnEnable()
    {
        MessageUI.modAPIActive += MessageUI_ModAPIActive;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }
    private void OnDisable()
    {
        MessageUI.modAPIActive -= MessageUI_ModAPIActive;
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }
    /// <summary>
    /// While the mod API message is active, all categories are blocked with this manager as the
    /// caller, so the false branch lifts only this manager's own block; blocks held by other
    /// callers stay in place.
    /// </summary>
    void MessageUI_ModAPIActive(bool active)
    {
        if (active)
        {
            DisableAllPlayerControls(this);
        }
        else
        {
            EnableAllPlayerControls(this);
        }
    }
    void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        // After a scene change, blockers destroyed with the old scene compare equal to null, so
        // removing them and recomputing each flag releases categories whose only blockers were
        // scene objects. Null callers are dropped the same way. Unlike EnablePlayerControls, this
        // raises no event.
        movementBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.Movement] = movementBlockers.Count <= 0;

        cameraBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.Camera] = cameraBlockers.Count <= 0;

        interactionBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.Interaction] = interactionBlockers.Count <= 0;

        mobilityBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.Mobility] = mobilityBlockers.Count <= 0;

        toolBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.Tools] = toolBlockers.Count <= 0;

        notebookBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.Notebook] = notebookBlockers.Count <= 0;

        groupingBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.Grouping] = groupingBlockers.Count <= 0;

        lanternBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.Lantern] = lanternBlockers.Count <= 0;

        activeSenseBlockers.RemoveAll(item => item == null);
        playerControlsEnabled[(int)ControlType.ActiveSense] = activeSenseBlockers.Count <= 0;
    }
    /// <summary>
    /// Clears every blocker list, then runs the normal enable path with a null caller, so each flag
    /// recomputes to true and enablePlayerControl fires with all nine types.
    /// </summary>
    public void ForceEnableAllPlayerControls()
    {
        if (debug) Debug.Log("ControlManager.ForceEnableAllPlayerControls()");

        movementBlockers.Clear();
        cameraBlockers.Clear();
        interactionBlockers.Clear();
        mobilityBlockers.Clear();
        toolBlockers.Clear();
        notebookBlockers.Clear();
        groupingBlockers.Clear();
        lanternBlockers.Clear();
        activeSenseBlockers.Clear();

        EnableAllPlayerControls(null);
    }
    /// <summary>
    /// This does not clear other callers' blocks. For example, if A and B both disabled Camera and
    /// A calls this, B stays in cameraBlockers and Camera stays false.
    /// </summary>
    public void EnableAllPlayerControls(MonoBehaviour caller)
    {
        if (debug) Debug.Log("ControlManager.EnableAllPlayerControls(" + (caller != null ? caller.name : "NULL") + ")", caller);
        EnablePlayerControls(caller, ControlType.Movement, ControlType.Camera, ControlType.Interaction, ControlType.Mobility, ControlType.Tools, ControlType.Notebook, ControlType.Grouping, ControlType.Lantern, ControlType.ActiveSense);
    }
    /// <summary>
    /// Only the listed categories' lists are cleared. The null caller passed on is then not found,
    /// and each listed flag recomputes to true.
    /// </summary>
    public void ForceEnablePlayerControls(params ControlType[] types)
    {
        if (debug) Debug.Log("ControlManager.ForceEnablePlayerControls()");

        for (int i = 0; i < types.Length; i++)
        {
            switch (types[i])
            {
                case ControlType.Movement:
                    movementBlockers.Clear();
                    break;
                case ControlType.Camera:
                    cameraBlockers.Clear();
                    break;
                case ControlType.Interaction:
                    interactionBlockers.Clear();
                    break;
                case ControlType.Mobility:
                    mobilityBlockers.Clear();
                    break;
                case ControlType.Tools:
                    toolBlockers.Clear();
                    break;
                case ControlType.Notebook:
                    notebookBlockers.Clear();
                    break;
                case ControlType.Grouping:
                    groupingBlockers.Clear();
                    break;
                case ControlType.Lantern:
                    lanternBlockers.Clear();
                    break;
                case ControlType.ActiveSense:
                    activeSenseBlockers.Clear();
                    break;
            }
        }

        EnablePlayerControls(null, types);
    }
    public void EnablePlayerControls(MonoBehaviour caller, params ControlType[] types)
    {
        if (debug)
        {
            StringBuilder bobby = new StringBuilder("{ ");
            for (int i = 0; i < types.Length; i++)
            {
                if (i > 0) bobby.Append(", ");
                bobby.Append(types[i].ToString());
            }
            bobby.Append(" }");
            Debug.Log("ControlManager.EnablePlayerControls(" + (caller != null ? caller.name : "NULL") + ", " + bobby + ")", caller);
        }
        // For each type, this first prunes null and destroyed blockers, then removes the caller if
        // present, and sets the flag to true only when nothing remains. Example: A and B disable
        // Movement, giving [A, B]. When A enables, [B] remains, so Movement stays false; when B
        // enables, [] remains, so Movement becomes true. Because nulls are pruned before the
        // lookup, a block added with a null caller is lifted by any enable call for that type.
        for (int i = 0; i < types.Length; i++)
        {
            switch (types[i])
            {
                case ControlType.Movement:
                    movementBlockers.RemoveAll(item => item == null);
                    if (movementBlockers.Contains(caller)) movementBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = movementBlockers.Count <= 0;
                    break;
                case ControlType.Camera:
                    cameraBlockers.RemoveAll(item => item == null);
                    if (cameraBlockers.Contains(caller)) cameraBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = cameraBlockers.Count <= 0;
                    break;
                case ControlType.Interaction:
                    interactionBlockers.RemoveAll(item => item == null);
                    if (interactionBlockers.Contains(caller)) interactionBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = interactionBlockers.Count <= 0;
                    break;
                case ControlType.Mobility:
                    mobilityBlockers.RemoveAll(item => item == null);
                    if (mobilityBlockers.Contains(caller)) mobilityBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = mobilityBlockers.Count <= 0;
                    break;
                case ControlType.Tools:
                    toolBlockers.RemoveAll(item => item == null);
                    if (toolBlockers.Contains(caller)) toolBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = toolBlockers.Count <= 0;
                    break;
                case ControlType.Notebook:
                    notebookBlockers.RemoveAll(item => item == null);
                    if (notebookBlockers.Contains(caller)) notebookBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = notebookBlockers.Count <= 0;
                    break;
                case ControlType.Grouping:
                    groupingBlockers.RemoveAll(item => item == null);
                    if (groupingBlockers.Contains(caller)) groupingBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = groupingBlockers.Count <= 0;
                    break;
                case ControlType.Lantern:
                    lanternBlockers.RemoveAll(item => item == null);
                    if (lanternBlockers.Contains(caller)) lanternBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = lanternBlockers.Count <= 0;
                    break;
                case ControlType.ActiveSense:
                    activeSenseBlockers.RemoveAll(item => item == null);
                    if (activeSenseBlockers.Contains(caller)) activeSenseBlockers.Remove(caller);
                    playerControlsEnabled[(int)types[i]] = activeSenseBlockers.Count <= 0;
                    break;
            }
        }

        // Fires with every requested type even when some remain blocked, so the event alone does
        // not mean a category is on; IsPlayerControlEnabled gives the actual state.
        if (enablePlayerControl != null) enablePlayerControl(types);
    }
    /// <summary>
    /// Runs the enable on a coroutine owned by this manager. WaitForSecondsRealtime counts unscaled
    /// time, so the delay still elapses while Time.timeScale is 0.
    /// </summary>
    public void EnablePlayerControlsAfterDelay(float delay, MonoBehaviour caller, params ControlType[] types)
    {
        StartCoroutine(EnableplayerControlsDelayCoroutine(delay, caller, types));
    }
    IEnumerator EnableplayerControlsDelayCoroutine(float delay, MonoBehaviour caller, params ControlType[] types)
    {
        yield return new WaitForSecondsRealtime(delay);
        EnablePlayerControls(caller, types);
    }
    /// <summary>
    /// The default null caller is stored as a blocker entry. The next prune in EnablePlayerControls
    /// or on scene load removes it, so any later enable call for that category lifts this block.
    /// </summary>
    public void DisableAllPlayerControls(MonoBehaviour caller = null)
    {
        if (debug) Debug.Log("ControlManager.DisableAllPlayerControls(" + (caller != null ? caller.name : "NULL") + ")", caller);
        DisablePlayerControls(caller, ControlType.Movement, ControlType.Camera, ControlType.Interaction, ControlType.Mobility, ControlType.Tools, ControlType.Notebook, ControlType.Grouping, ControlType.Lantern, ControlType.ActiveSense);
    }
    public void DisablePlayerControls(MonoBehaviour caller, params ControlType[] types)
    {
        if (debug)
        {
            StringBuilder bobby = new StringBuilder("{ ");
            for (int i = 0; i < types.Length; i++)
            {
                if (i > 0) bobby.Append(", ");
                bobby.Append(types[i].ToString());
            }
            bobby.Append(" }");
            Debug.Log("ControlManager.DisablePlayerControls(" + (caller != null ? caller.name : "NULL") + ", " + bobby + ")", caller);
        }
        for (int i = 0; i < types.Length; i++)
        {
            switch (types[i])
            {
                case ControlType.Movement:
                    // The flag goes false unconditionally, and Contains keeps each caller once per
                    // list, so a caller that disables twice needs only one matching enable.
                    if (!movementBlockers.Contains(caller)) movementBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
                case ControlType.Camera:
                    if (!cameraBlockers.Contains(caller)) cameraBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
                case ControlType.Interaction:
                    if (!interactionBlockers.Contains(caller)) interactionBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
                case ControlType.Mobility:
                    if (!mobilityBlockers.Contains(caller)) mobilityBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
                case ControlType.Tools:
                    if (!toolBlockers.Contains(caller)) toolBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
                case ControlType.Notebook:
                    if (!notebookBlockers.Contains(caller)) notebookBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
                case ControlType.Grouping:
                    if (!groupingBlockers.Contains(caller)) groupingBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
                case ControlType.Lantern:
                    if (!lanternBlockers.Contains(caller)) lanternBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
                case ControlType.ActiveSense:
                    if (!activeSenseBlockers.Contains(caller)) activeSenseBlockers.Add(caller);
                    playerControlsEnabled[(int)types[i]] = false;
                    break;
            }
        }


        // Fires with the requested types whether or not they were already blocked.
        if (disablePlayerControl != null) disablePlayerControl(types);
    }
    public void DisablePlayerControlsAfterDelay(float delay, MonoBehaviour caller, params ControlType[] types)
    {
        StartCoroutine(DisableplayerControlsDelayCoroutine(delay, caller, types));
    }
    IEnumerator DisableplayerControlsDelayCoroutine(float delay, MonoBehaviour caller, params ControlType[] types)
    {
        yield return new WaitForSecondsRealtime(delay);
        DisablePlayerControls(caller, types);
    }
    /// <summary>
    /// Returns false while PauseManager reports a pause even when no blockers exist; pausing leaves
    /// the stored flag itself unchanged.
    /// </summary>
    public bool IsPlayerControlEnabled(ControlType type)
    {
        return playerControlsEnabled[(int)type] && !Singleton<PauseManager>.instance.IsPaused();
    }
    /// <summary>
    /// Returns the internal list itself rather than a copy, so it reflects later updates, and
    /// writes made through it change the flags this manager reads.
    /// </summary>
    public List<bool> GetControlState()
    {
        return playerControlsEnabled;
    }
}
