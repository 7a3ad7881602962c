/*
 * Tracks, per UI category, which MonoBehaviours want it hidden, and treats a category as showing
 * only while its blocker list is empty. HideUITypes adds the caller as a blocker, ShowUITypes
 * removes only that caller's entry, and the Force methods clear blockers outright. Each change
 * updates uiTypesShowing and raises the static uiTypeHidden or uiTypeShown event with the
 * requested types. Scene loads drop destroyed blockers, a checkpoint reset clears everything, and
 * mod API activity hides all categories under this manager's own name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

// A singleton that manages which UI icons are being shown / hidden
public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Order matters: each value's integer is its index into uiTypesShowing, and
    /// SceneManager_sceneLoaded writes indices 0 to 3 directly in this order.
    /// </summary>
    public enum UIType
    {
        ObjectiveMarkers,
        InteractIcons,
        MobilityIcons,
        AIAwarenessIndicator
    }

    public delegate void UITypeHiddenDelegate(params UIType[] types);
    public delegate void UITypeShownDelegate(params UIType[] types);

    /// <summary>
    /// Both events are raised with the types passed in, not only those whose visibility actually
    /// changed.
    /// </summary>
    public static event UITypeHiddenDelegate uiTypeHidden;
    public static event UITypeShownDelegate uiTypeShown;

    [SerializeField]
    private bool debug = false;

    /// <summary>
    /// True means no blockers remain for that type.
    /// </summary>
    [SerializeField]
    private List<bool> uiTypesShowing; // indexed by corresponding UI enum value

    /// <summary>
    /// Each list holds the MonoBehaviours currently hiding one type, with HideUITypes adding a
    /// caller at most once.
    /// </summary>
    [SerializeField]
    private List<MonoBehaviour> objectiveMarkerBlockers;
    [SerializeField]
    private List<MonoBehaviour> interactIconBlockers;
    [SerializeField]
    private List<MonoBehaviour> mobilityIconBlockers;
    [SerializeField]
    private List<MonoBehaviour> aiAwarenessIndicatorBlockers;

    // construction happens in Awake(), so make constructor ur-private
    protected UIManager() { }

    protected override void Awake()
    {
        base.Awake();
        uiTypesShowing = new List<bool>();
        // Sized from the enum so every value gets a slot, all starting visible; the serialized
        // contents of these fields are replaced here.
        for (int i = 0; i < Enum.GetNames(typeof(UIType)).Length; ++i)
        {
            uiTypesShowing.Add(true);
        }
        objectiveMarkerBlockers = new List<MonoBehaviour>();
        interactIconBlockers = new List<MonoBehaviour>();
        mobilityIconBlockers = new List<MonoBehaviour>();
        aiAwarenessIndicatorBlockers = new List<MonoBehaviour>();
    }

    void OnEnable()
    {
        WELMELIO.MessageUI.modAPIActive += MessageUI_ModAPIActive;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        SaveManager.checkPointReset += CheckpointReset;
    }

    void OnDisable()
    {
        WELMELIO.MessageUI.modAPIActive -= MessageUI_ModAPIActive;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        SaveManager.checkPointReset -= CheckpointReset;
    }

    void MessageUI_ModAPIActive(bool active)
    {
        // The manager uses itself as the blocker, so ending mod API mode lifts only its own block,
        // and a type another caller hid stays hidden.
        if (active)
            HideAllUITypes(this);
        else
            ShowAllUITypes(this);
    }

    void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadMode)
    {
        // A destroyed Unity object compares equal to null, so this drops blockers destroyed by the
        // scene change; no uiTypeShown event is raised here.
        objectiveMarkerBlockers.RemoveAll((item) => item == null); // removes null items
        uiTypesShowing[0] = objectiveMarkerBlockers.Count <= 0;
        interactIconBlockers.RemoveAll((item) => item == null);
        uiTypesShowing[1] = interactIconBlockers.Count <= 0;
        mobilityIconBlockers.RemoveAll((item) => item == null);
        uiTypesShowing[2] = mobilityIconBlockers.Count <= 0;
        aiAwarenessIndicatorBlockers.RemoveAll((item) => item == null);
        uiTypesShowing[3] = aiAwarenessIndicatorBlockers.Count <= 0;
    }

    void CheckpointReset()
    {
        ForceShowAllUITypes();
    }

    public void ForceShowAllUITypes()
    {
        if (debug)
            Debug.Log("ControlManager.ForceShowAllUITypes()");
        // Clearing first means ShowAllUITypes(null) finds empty lists, so every type becomes
        // visible.
        objectiveMarkerBlockers.Clear();
        interactIconBlockers.Clear();
        mobilityIconBlockers.Clear();
        aiAwarenessIndicatorBlockers.Clear();
        ShowAllUITypes(null);
    }

    public void ShowAllUITypes(MonoBehaviour caller)
    {
        if (debug)
            Debug.Log("ControlManager.ShowAllUITypes(" + (caller != null ? caller.name : "NULL") + ")", caller);
        // Only the caller's own block is lifted; uiTypeShown still fires for all four types even
        // if other blockers keep some hidden, so listeners should check IsUITypeShowing.
        ShowUITypes(caller,
                      UIType.ObjectiveMarkers,
                      UIType.InteractIcons,
                      UIType.MobilityIcons,
                      UIType.AIAwarenessIndicator);
    }

    public void ForceShowUITypes(params UIType[] types)
    {
        if (debug)
            Debug.Log("ControlManager.ForceShowUITypes()");
        // Only the listed types lose their blockers; other types keep theirs.
        foreach (UIType type in types)
        {
            switch (type)
            {
                case UIType.ObjectiveMarkers:
                    objectiveMarkerBlockers.Clear();
                    break;
                case UIType.InteractIcons:
                    interactIconBlockers.Clear();
                    break;
                case UIType.MobilityIcons:
                    mobilityIconBlockers.Clear();
                    break;
                case UIType.AIAwarenessIndicator:
                    aiAwarenessIndicatorBlockers.Clear();
                    break;
                default:
                    break;
            }
        }
        ShowUITypes(null, types);
    }

    public void ShowUITypes(MonoBehaviour caller, params UIType[] types)
    {
        if (debug)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("{ ");
            for (int i = 0; i < types.Length; ++i)
            {
                if (i > 0)
                    sb.Append(", ");
                sb.Append(types[i].ToString());
            }
            sb.Append(" }");
            Debug.Log("ControlManager.ShowUITypes(" + (caller != null ? caller.name : "NULL") + ", " + sb + ")", caller);
        }
        foreach (UIType type in types)
        {
            switch (type)
            {
                case UIType.ObjectiveMarkers:
                    // Purging nulls first drops destroyed blockers and any block added with a null
                    // caller, so any show request for this type lifts those.
                    objectiveMarkerBlockers.RemoveAll((item) => item == null); // removes null items
                    if (objectiveMarkerBlockers.Contains(caller))
                        objectiveMarkerBlockers.Remove(caller);
                    uiTypesShowing[((int)type)] = (objectiveMarkerBlockers.Count <= 0);
                    break;
                case UIType.InteractIcons:
                    interactIconBlockers.RemoveAll((item) => item == null);
                    // Example: A and B both hide InteractIcons; A's show leaves a count of 1 so
                    // the type stays hidden, and it shows only after B's show empties the list.
                    if (interactIconBlockers.Contains(caller))
                        interactIconBlockers.Remove(caller);
                    uiTypesShowing[((int)type)] = (interactIconBlockers.Count <= 0);
                    break;
                case UIType.MobilityIcons:
                    mobilityIconBlockers.RemoveAll((item) => item == null);
                    if (mobilityIconBlockers.Contains(caller))
                        mobilityIconBlockers.Remove(caller);
                    uiTypesShowing[((int)type)] = (mobilityIconBlockers.Count <= 0);
                    break;
                case UIType.AIAwarenessIndicator:
                    aiAwarenessIndicatorBlockers.RemoveAll((item) => item == null);
                    if (aiAwarenessIndicatorBlockers.Contains(caller))
                        aiAwarenessIndicatorBlockers.Remove(caller);
                    uiTypesShowing[((int)type)] = (aiAwarenessIndicatorBlockers.Count <= 0);
                    break;
                default:
                    break;
            }
        }
        if (uiTypeShown != null)
        {
            uiTypeShown(types);
        }
    }

    /// <summary>
    /// The types are captured now, and the show runs later even if the caller hid them again in
    /// between.
    /// </summary>
    public void ShowUITypesAfterDelay(float delay, MonoBehaviour caller, params UIType[] types)
    {
        StartCoroutine(ShowUITypesDelayCoroutine(delay, caller, types));
    }

    IEnumerator ShowUITypesDelayCoroutine(float delay, MonoBehaviour caller, params UIType[] types)
    {
        // A realtime wait ignores Time.timeScale, so the delay still elapses while the game is
        // paused at a time scale of 0.
        yield return new WaitForSecondsRealtime(delay);
        ShowUITypes(caller, types);
    }

    public void HideAllUITypes(MonoBehaviour caller)
    {
        if (debug)
            Debug.Log("ControlManager.HideAllUITypes(" + (caller != null ? caller.name : "NULL") + ")", caller);
        HideUITypes(caller,
                      UIType.ObjectiveMarkers,
                      UIType.InteractIcons,
                      UIType.MobilityIcons,
                      UIType.AIAwarenessIndicator);
    }

    public void HideUITypes(MonoBehaviour caller, params UIType[] types)
    {
        if (debug)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("{ ");
            for (int i = 0; i < types.Length; ++i)
            {
                if (i > 0)
                    sb.Append(", ");
                sb.Append(types[i].ToString());
            }
            sb.Append(" }");
            Debug.Log("ControlManager.HideUITypes(" + (caller != null ? caller.name : "NULL") + ", " + sb + ")", caller);
        }
        foreach (UIType type in types)
        {
            switch (type)
            {
                case UIType.ObjectiveMarkers:
                    // The Contains check keeps one entry per caller, so a single ShowUITypes call
                    // from that caller fully lifts its block however often it hid the type.
                    if (!objectiveMarkerBlockers.Contains(caller))
                        objectiveMarkerBlockers.Add(caller);
                    // Hiding takes effect at once, whatever other blockers exist.
                    uiTypesShowing[((int)type)] = false;
                    break;
                case UIType.InteractIcons:
                    if (!interactIconBlockers.Contains(caller))
                        interactIconBlockers.Add(caller);
                    uiTypesShowing[((int)type)] = false;
                    break;
                case UIType.MobilityIcons:
                    if (!mobilityIconBlockers.Contains(caller))
                        mobilityIconBlockers.Add(caller);
                    uiTypesShowing[((int)type)] = false;
                    break;
                case UIType.AIAwarenessIndicator:
                    if (!aiAwarenessIndicatorBlockers.Contains(caller))
                        aiAwarenessIndicatorBlockers.Add(caller);
                    uiTypesShowing[((int)type)] = false;
                    break;
                default:
                    break;
            }
        }
        if (uiTypeHidden != null)
        {
            uiTypeHidden(types);
        }
    }

    public void HideUITypesAfterDelay(float delay, MonoBehaviour caller, params UIType[] types)
    {
        StartCoroutine(HideUITypesDelayCoroutine(delay, caller, types));
    }

    IEnumerator HideUITypesDelayCoroutine(float delay, MonoBehaviour caller, params UIType[] types)
    {
        yield return new WaitForSecondsRealtime(delay);
        HideUITypes(caller, types);
    }

    public bool IsUITypeShowing(UIType type)
    {
        // Indexes by the enum's integer value, relying on the list built in Awake.
        return uiTypesShowing[(int)type];
    }

    public List<bool> GetUIState()
    {
        // Returns the live list, so changes a caller makes to it alter the manager's state
        // directly.
        return uiTypesShowing;
    }
}
