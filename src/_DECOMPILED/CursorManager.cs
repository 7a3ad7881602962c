/*
 * Shows the hardware cursor while any registered MonoBehaviour requests it or the loaded scene's
 * name is in overrideCursorOnScenes, and hides it otherwise or whenever the keybinds manager
 * reports a controller. Visibility is recomputed when registrations change, when the control
 * scheme changes, when the window regains focus, and half a second after each scene load. Each
 * recompute raises cursorEvent with the resulting visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;


public class CursorManager : Singleton<CursorManager>
{
    public enum InputType { MouseKeyboard, Controller }

    public delegate void CursorEvent(bool cursorVisible);
    public static event CursorEvent cursorEvent;

    public List<string> overrideCursorOnScenes;
    public bool overrideCurrentScene = false;
    List<MonoBehaviour> visibleCursorDependents;

    protected CursorManager() { }
    private void OnEnable()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        if (overrideCursorOnScenes == null) overrideCursorOnScenes = new List<string>();
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        if(Singleton<KeybindsManager>.instance_Initialised) Singleton<KeybindsManager>.instance.playerInput.onControlsChanged -= PlayerInput_onControlsChanged;
    }
    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        StartCoroutine(DelaySceneLoadCursorChange(arg0));
    }
    IEnumerator DelaySceneLoadCursorChange(Scene arg0)
    {
        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 this wait does not finish.
        // After it, dependents destroyed with the previous scene compare equal to null and are
        // dropped.
        yield return new WaitForSeconds(0.5f);

        visibleCursorDependents?.RemoveAll(item => item == null);
        overrideCurrentScene = overrideCursorOnScenes.Contains(arg0.name);
        UpdateCursorState();
    }
    private void PlayerInput_onControlsChanged(PlayerInput obj)
    {
        UpdateCursorState();
    }
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            UpdateCursorState();
        }
    }

    private void Start()
    {
        Singleton<KeybindsManager>.instance.playerInput.onControlsChanged += PlayerInput_onControlsChanged;
        if (visibleCursorDependents == null) visibleCursorDependents = new List<MonoBehaviour>();
        UpdateCursorState();
    }

    private void Update()
    {

    }

    public bool ShowCursor(MonoBehaviour dependant)
    {
        if (visibleCursorDependents == null) visibleCursorDependents = new List<MonoBehaviour>();
        // ReferenceEquals rejects only a true null reference, so a destroyed object can still be
        // added. The method returns false without recomputing the cursor when the dependent is
        // null or already registered.
        if (!ReferenceEquals(dependant, null) && !visibleCursorDependents.Contains(dependant))
        {
            visibleCursorDependents.Add(dependant);
            UpdateCursorState();
            return true;
        }
        return false;
    }
    public bool HideCursor(MonoBehaviour dependant)
    {
        if (!ReferenceEquals(dependant, null) && visibleCursorDependents != null && visibleCursorDependents.Contains(dependant))
        {
            visibleCursorDependents.Remove(dependant);
            UpdateCursorState();
            return true;
        }
        return false;
    }
    public static bool IsCursorVisible()
    {
        return Cursor.visible;
    }
    void UpdateCursorState()
    {
        // Until the list exists (before Start or the first ShowCursor), the cursor is left
        // unchanged, though cursorEvent still fires with the current visibility.
        if (visibleCursorDependents != null)
        {
            if ((visibleCursorDependents.Count > 0 || overrideCurrentScene) && !Singleton<KeybindsManager>.instance.isController)
            {
                ShowCursor();
            }
            else
            {
                HideCursor();
            }
        }
        if (cursorEvent != null) cursorEvent(Cursor.visible);
    }

    static void ShowCursor()
    {
        Cursor.visible = true;
        // Both this and HideCursor use Confined, so switching between them changes only
        // visibility, never the lock mode.
        Cursor.lockState = CursorLockMode.Confined;
    }
    static void HideCursor()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Confined;
    }
}
