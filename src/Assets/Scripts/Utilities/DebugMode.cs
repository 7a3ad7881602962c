/*
 * In the editor and in development builds, provides a debug tool drawn as an IMGUI window and
 * driven by keybinds. SetDebugMode handles switching on and off: it shows or hides the cursor and
 * adds or removes the Smell_AI_Emit layer from the main camera's culling mask. It also switches
 * each DebugParticleSystem found at Start and undoes any player hiding this tool applied. While
 * the tool is active it draws noise indicators and shows AI view cones, and it can hide the player
 * from AI and toggle a fly camera and registered canvases. It can also redirect a rat and swap
 * player and camera objects for other character scales. Each scene load rescans AI vision cones
 * and turns debug mode on exactly when that scene is listed in debugScenes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugMode : Singleton<DebugMode>
{
    public bool logDebugs = true;
    public bool visualizeTargets = true;
    public bool statusText = true;
    public bool visualizePaths = true;
    public bool visualizeAIViewCone = true;
    public GameObject debugFlyCamPrefab;
    public GameObject debugIndicatorPrefab;
    public List<MeshRenderer> viewCones;
    public List<string> debugScenes;
    public float debugIndicatorDuration = 1;
    /// <summary>
    /// ChangeScale uses only the member, never these numeric values. Mouse restores the original
    /// player, Human uses index 1 of the prefab lists, and Badger uses index 2.
    /// </summary>
    public enum CharacterScale { Mouse = 10, Human = 35, Badger = 60 };
    public List<GameObject> cameraScalePrefabs;
    /// <summary>
    /// Camera objects created from cameraScalePrefabs are cached by the same index, so switching
    /// back to a scale reuses the instance instead of creating another.
    /// </summary>
    private List<GameObject> cameraScalePool;
    public List<GameObject> playerScalePrefabs;
    /// <summary>
    /// newPlayerScaleObject is the spawned replacement player, which is destroyed on the next scale
    /// change. oldPlayerScaleObject is the original player, which is deactivated while a
    /// replacement exists.
    /// </summary>
    GameObject newPlayerScaleObject;
    GameObject newCameraScaleObject;
    GameObject oldPlayerScaleObject;
    private GameObject debugFlyCam;
    private Camera mainCamera;
    private List<DebugParticleSystem> debugParticleSystems;
    public List<AIVision> AIVisions;
    private List<DebugCanvasToggle> canvasToggles;
    /// <summary>
    /// The active window is taller so the toggles, scale buttons and duration field fit; the
    /// inactive window only holds the close button and the debug mode toggle.
    /// </summary>
    private Rect activeRect = new Rect(10, 10, 230, 340);
    private Rect inactiveRect = new Rect(10, 10, 230, 70);
    private bool m_active = false;
    /// <summary>
    /// Setting this also shows or hides the cursor through CursorManager, keyed by this object.
    /// Turning it off also switches the fly cam off, but only when a CursorManager instance exists.
    /// </summary>
    public bool active
    {
        get
        {
            return m_active;
        }
        set
        {
            m_active = value;
            if (CursorManager.instance != null)
            {
                if (m_active)
                {
                    CursorManager.instance.ShowCursor(this);
                }
                else
                {
                    CursorManager.instance.HideCursor(this);
                    flyCamActive = false;
                }
            }
        }
    }
    /// <summary>
    /// hidePlayer is the GUI toggle and defaults to on. hidden removes the whole IMGUI window.
    /// playerHiddenByDebug records that this tool set makeHidden, so that SetDebugMode can undo it.
    /// </summary>
    private bool hidePlayer = true;
    private bool hidden = false;
    private bool playerHiddenByDebug = false;
    private bool guiShowing = true;

    /// <summary>
    /// Reads false when no fly cam was created, and writes are ignored in that case.
    /// </summary>
    public bool flyCamActive
    {
        get
        {
            return debugFlyCam != null && debugFlyCam.activeSelf;
        }

        set
        {
            if (debugFlyCam != null)
            {
                debugFlyCam.SetActive(value);
            }
        }
    }

    private void OnEnable()
    {
        NoiseManager.noiseMadeAt += NoiseManager_noiseMadeAt;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;

        // The original player is captured here if PlayerManager is already set up; otherwise the
        // character-set event below captures it.
        if (oldPlayerScaleObject == null && PlayerManager.instance_Initialised)
        {
            oldPlayerScaleObject = PlayerManager.instance.player;
        }
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        // Only the first player is stored while that object still exists, so later character
        // events do not overwrite the object that Mouse scale restores.
        if (oldPlayerScaleObject == null)
        {
            oldPlayerScaleObject = playerMovement.gameObject;
        }
    }

    void OnDisable()
    {
        NoiseManager.noiseMadeAt -= NoiseManager_noiseMadeAt;
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    private void NoiseManager_noiseMadeAt(Vector3 position, float volume, NoiseManager.NoiseType type)
    {
        if (active)
        {
            // The indicator's scale is twice the noise volume, so a volume of 3 gives a scale of 6
            // on each axis.
            StartCoroutine(ShowDebugIndicator(position, volume*2));
        }
    }

    void SceneManager_sceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        if (AIVisions != null)
        {
            AIVisions.Clear();
        }
        if (viewCones != null)
        {
            viewCones.Clear();
        }

        AIVisions = new List<AIVision>();
        viewCones = new List<MeshRenderer>();
        // Only AIVision objects with a MeshRenderer on the same GameObject are collected as view
        // cones.
        AIVisions = FindObjectsOfType<AIVision>().ToList();
        for (int i = 0; i < AIVisions.Count; i++)
        {
            MeshRenderer renderer = AIVisions[i].GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                viewCones.Add(renderer);
            }
        }

        // Every scene load sets the mode from that scene alone, so loading a scene that is not in
        // debugScenes, even additively, switches debug mode off and hides the window.
        SetDebugMode(debugScenes.Contains(scene.name));
    }

    /// <summary>
    /// Adds a canvas toggle. With deRegister it instead removes every entry equal to the toggle,
    /// plus any destroyed entries, iterating backwards so RemoveAt does not skip items. A null
    /// toggle is ignored, and registering the same toggle twice stores it twice.
    /// </summary>
    public void RegisterGUICanvas(DebugCanvasToggle newToggle, bool deRegister = false)
    {
        if (newToggle != null)
        {
            if (canvasToggles == null)
            {
                canvasToggles = new List<DebugCanvasToggle>();
            }
            if (deRegister)
            {
                for (int i = canvasToggles.Count - 1; i >= 0; i--)
                {
                    if (canvasToggles[i] == null || canvasToggles[i] == newToggle)
                    {
                        canvasToggles.RemoveAt(i);
                    }
                }
            }
            else
            {
                canvasToggles.Add(newToggle);
            }
        }
    }

    void Start()
    {
        if (debugFlyCamPrefab != null)
        {
            // The fly cam is created once and kept across scene loads.
            debugFlyCam = Instantiate(debugFlyCamPrefab);
            DontDestroyOnLoad(debugFlyCam);
        }

        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        if (debugParticleSystems != null)
        {
            debugParticleSystems.Clear();
        }
        // This list is built only at Start, so particle systems in scenes loaded later are not
        // switched by SetDebugMode.
        debugParticleSystems = new List<DebugParticleSystem>(FindObjectsOfType<DebugParticleSystem>());

        guiShowing = true;
        // Debug mode is switched on if any scene already loaded is a debug scene; otherwise the
        // mode is left as it is, with the small inactive window showing.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (debugScenes.Contains(SceneManager.GetSceneAt(i).name))
            {
                SetDebugMode(true);
                break;
            }
        }
    }

    void Update()
    {
        // All keybind handling and view cone updates run only in the editor or in development
        // builds.
        if (Application.isEditor || Debug.isDebugBuild)
        {
            if (KeybindsManager.instance.GetButtonDown("ToggleDebugMode"))
            {
                ToggleDebugMode();
            }

            if (active)
            {
                if (KeybindsManager.instance.GetButtonDown("DebugFlyCam") && debugFlyCam != null)
                {
                    debugFlyCam.SetActive(!debugFlyCam.activeSelf);
                }
                if (KeybindsManager.instance.GetButtonDown("DistractRat"))
                {
                    DistractRat();
                }
                if (KeybindsManager.instance.GetButtonDown("ToggleDebugGUI"))
                {
                    ToggleGUIs();
                }
            }

            // The view cones are reapplied every frame, so changes to either the toggle or the
            // active state show on the next Update.
            SetAIViewConeVisual();
        }
    }

    void OnGUI()
    {
        if (!hidden)
        {
            if (Application.isEditor || Debug.isDebugBuild)
            {
                if (active)
                {
                    // The same window id is used in both states, so only one debug window exists;
                    // the rectangle and title change with active.
                    GUI.Window(1, activeRect, DebugWindow, "Debug Mode");
                }
                else
                {
                    GUI.Window(1, inactiveRect, DebugWindow, "F2 To Activate Debug Mode");
                }
            }
        }
    }

    void DebugWindow(int windowID)
    {
        GUI.color = new Color(1, 0, 0, 1);
        if (GUI.Button(new Rect(205, 0, 25, 25), new GUIContent("X")))
        {
            hidden = true;
        }
        GUI.color = new Color(1, 1, 1, 1);

        // GUI.Toggle returns the toggle's new state, so a difference from active means the user
        // clicked it this GUI pass.
        if (GUI.Toggle(new Rect(40, 30, 150, 30), active, "Toggle Debug Mode") != active)
        {
            ToggleDebugMode();
        }

        if (active)
        {
            if (debugFlyCam != null)
            {
                // Writing back each GUI pass both reads the fly cam state and applies any click.
                flyCamActive = GUI.Toggle(new Rect(40, 60, 150, 30), flyCamActive, "Fly Cam");
            }

            hidePlayer = GUI.Toggle(new Rect(40, 90, 150, 30), hidePlayer, "Hide Player From AI");
            visualizeTargets = GUI.Toggle(new Rect(40, 120, 150, 30), visualizeTargets, "AI Target Visuals");
            visualizePaths = GUI.Toggle(new Rect(40, 150, 150, 30), visualizePaths, "Nav Mesh Paths");
            statusText = GUI.Toggle(new Rect(40, 180, 150, 30), statusText, "AI Status Text");
            visualizeAIViewCone = GUI.Toggle(new Rect(40, 210, 150, 30), visualizeAIViewCone, "AI View Cones");

            if (GUI.Button(new Rect(20, 240, 60, 25), new GUIContent("Mouse")))
            {
                ChangeScale(CharacterScale.Mouse);
            }
            if (GUI.Button(new Rect(80, 240, 60, 25), new GUIContent("Human")))
            {
                ChangeScale(CharacterScale.Human);
            }
            if (GUI.Button(new Rect(140, 240, 70, 25), new GUIContent("Badger")))
            {
                ChangeScale(CharacterScale.Badger);
            }

            GUI.Label(new Rect(40, 270, 150, 20), "Debug Indicator Duration");
            float parsedDuration;
            // The field is rebuilt from the stored value every pass, and only text that parses is
            // kept, so typed text that does not parse reverts on the next pass.
            if (float.TryParse(GUI.TextField(new Rect(40, 290, 150, 20), debugIndicatorDuration.ToString()), out parsedDuration))
            {
                debugIndicatorDuration = parsedDuration;
            }
        }

        // This runs on every GUI event while the window is drawn, so hiding is only enforced while
        // the window is visible.
        HandleHiding();
    }

    /// <summary>
    /// While active, this forces PlayerMovement.makeHidden to the hidePlayer toggle. At the moment
    /// hiding turns on, AI targets of type Player are cleared, so AI that is already chasing loses
    /// the player.
    /// </summary>
    private void HandleHiding()
    {
        PlayerMovement mover = FindObjectOfType<PlayerMovement>();
        if (mover != null)
        {
            if (active)
            {
                if (!mover.makeHidden && hidePlayer)
                {
                    AITargetManager.instance.MakeAIForgetTargetsOfType(AITargetManager.AITargetType.Player);

                }
                mover.makeHidden = hidePlayer;
                playerHiddenByDebug = hidePlayer;
            }
        }
    }

    private void SetAIViewConeVisual()
    {
        if (viewCones != null)
        {
            for (int i = 0; i < viewCones.Count; i++)
            {
                viewCones[i].enabled = (visualizeAIViewCone && active);
            }
        }
    }

    void ToggleDebugMode()
    {
        // SetDebugMode then sets the same value again and also sets hidden to true when the mode
        // is off. Clearing hidden afterwards keeps the small window visible after toggling off by
        // keybind or button.
        active = !active;
        SetDebugMode(active);
        hidden = false;

    }

    void SetDebugMode(bool newActive)
    {
        active = newActive;
        hidden = !active;

        if (CursorManager.instance != null)
        {
            if (active)
            {
                CursorManager.instance.ShowCursor(this);
            }
            else
            {
                CursorManager.instance.HideCursor(this);
            }
        }

        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }
        if (mainCamera != null)
        {
            // This builds a one-bit mask from the layer index: layer 8 gives 2^8 = 256. If the
            // layer is missing, NameToLayer returns -1, the cast of 0.5 gives 0, and the mask is
            // unchanged.
            int layerMask = (int)System.Math.Pow(2, LayerMask.NameToLayer("Smell_AI_Emit"));
            if (!active)
            {
                mainCamera.cullingMask &= ~layerMask;
            }
            else
            {
                mainCamera.cullingMask |= layerMask;
            }
        }

        if (debugParticleSystems != null)
        {
            foreach (DebugParticleSystem part in debugParticleSystems)
            {
                part.SetDebugMode(active);
            }
        }

        // makeHidden is only reset when this tool set it through HandleHiding.
        if (!active && playerHiddenByDebug)
        {
            playerHiddenByDebug = false;
            PlayerMovement mover = FindObjectOfType<PlayerMovement>();
            if (mover != null)
            {
                mover.makeHidden = false;
            }
        }
    }

    void DistractRat()
    {
        if (logDebugs)
        {
            Debug.Log("Trying to disract rat.");
        }
        // The sphere cast has a radius of 0.5 and runs along the ray through the screen centre for
        // up to 20 units.
        RaycastHit[] hits = Physics.SphereCastAll(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2)), 0.5f, 20);
        if (hits != null && hits.Length > 0)
        {
            if (logDebugs)
            {
                Debug.Log("Raycast hits: " + hits.Length);
            }
            for (int i = 0; i < hits.Length; i++)
            {
                // The first hit in array order that is tagged AI and has a Rat_AI component is
                // redirected, and the loop then stops.
                if (hits[i].collider.tag == "AI")
                {
                    Rat_AI aI = hits[i].collider.GetComponent(typeof(Rat_AI)) as Rat_AI;
                    if (aI != null)
                    {
                        if (logDebugs)
                        {
                            Debug.Log("Disracting rat.");
                        }

                        // The travel target is placed 5 units behind the rat along its facing
                        // direction.
                        Vector3 posBehind = aI.transform.position - (aI.transform.forward * 5);
                        AITarget ratTarget = AITargetManager.instance.CreateNavMeshTarget(posBehind, 5, 100, AITargetManager.AITargetType.TravelTo);
                        aI.ReceiveTarget(ratTarget);
                        aI.currentTarget = null;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flips the shared visibility: the IMGUI window's hidden flag follows it, and every registered
    /// canvas toggle that still exists is given the new state. Destroyed entries are skipped but
    /// stay in the list.
    /// </summary>
    void ToggleGUIs()
    {
        guiShowing = !guiShowing;
        hidden = !guiShowing;
        if (canvasToggles != null && canvasToggles.Count > 0)
        {
            if (logDebugs)
            {
                Debug.Log("<Color=red>Toggle GUI's showing to: " + guiShowing.ToString() + ", " + canvasToggles.Count + " toggles found</color>");
            }
            for (int i = 0; i < canvasToggles.Count; i++)
            {
                if (canvasToggles[i] != null)
                {
                    canvasToggles[i].NewRenderState(guiShowing);
                }
            }
        }
        else
        {
            if(canvasToggles != null)
            {
                if (logDebugs)
                {
                    Debug.Log("<Color=red>Toggle GUI's showing to: " + guiShowing.ToString() + " but no toggles in the list</color>");
                }
            }
            else if (logDebugs)
            {
                Debug.Log("<Color=red>Toggle GUI's showing to: " + guiShowing.ToString() + " but no list</color>");
            }
        }
    }

    /// <summary>
    /// Mouse passes no objects, which restores the original player and deactivates the current
    /// camera scale object. Human and Badger use prefab index 1 or 2; if that prefab is missing,
    /// the player object is null and the original player is restored.
    /// </summary>
    void ChangeScale(CharacterScale newScale)
    {
        GameObject newPlayerObject = null;
        GameObject newCameraObject = null;

        switch (newScale)
        {
            case CharacterScale.Mouse:
                {

                    ChangeScaleObjects(null, null);
                    break;
                }
            case CharacterScale.Human:
                {
                    if (playerScalePrefabs != null && playerScalePrefabs.Count > 1 && playerScalePrefabs[1] != null)
                    {
                        newPlayerObject = playerScalePrefabs[1];
                    }
                    newCameraObject = GetNewCameraScaleObject(1);
                    ChangeScaleObjects(newPlayerObject, newCameraObject);
                    break;
                }
            case CharacterScale.Badger:
                {
                    if (playerScalePrefabs != null && playerScalePrefabs.Count > 2 && playerScalePrefabs[2] != null)
                    {
                        newPlayerObject = playerScalePrefabs[2];
                    }
                    newCameraObject = GetNewCameraScaleObject(2);
                    ChangeScaleObjects(newPlayerObject, newCameraObject);
                    break;
                }
        }
    }

    GameObject GetNewCameraScaleObject(int index)
    {
        GameObject outputObject = null;

        if (cameraScalePool == null)
        {
            Debug.Log("new pool list, prefab count: " + cameraScalePrefabs.Count);
            // Setting a capacity adds no elements, so the pool is padded with nulls up to the
            // prefab count to make it indexable.
            cameraScalePool = new List<GameObject>(cameraScalePrefabs.Count);
            while (cameraScalePool.Count < cameraScalePrefabs.Count)
            {
                cameraScalePool.Add(null);
            }
        }
        else if (cameraScalePool.Count != cameraScalePrefabs.Count)
        {
            Debug.Log("scalepool count: " + cameraScalePool.Count + " scaleprefabs count: " + cameraScalePrefabs.Count);
            List<GameObject> oldScalePool = cameraScalePool;
            cameraScalePool = new List<GameObject>(cameraScalePrefabs.Count);
            if (oldScalePool.Count > 0)
            {
                for (int i = 0; i < Mathf.Min(oldScalePool.Count, cameraScalePool.Count); i++)
                {
                    cameraScalePool[i] = oldScalePool[i];
                }
            }
        }
        else
        {
            Debug.Log("scalepool count: " + cameraScalePool.Count + " scaleprefabs count: " + cameraScalePrefabs.Count);
        }

        //check if there is an instantiated prefab at the desired index
        if (cameraScalePool.Count > index && cameraScalePool[index] != null)
        {
            outputObject = cameraScalePool[index];
        }
        else
        {
            //if not, instantiate a new one from the prefabs
            if (cameraScalePrefabs != null && cameraScalePrefabs.Count > index && cameraScalePrefabs[index] != null && index != 0)
            {
                outputObject = Instantiate(cameraScalePrefabs[index]);
                while (cameraScalePool.Count < index)
                {
                    cameraScalePool.Add(null);
                }
                cameraScalePool[index] = outputObject;
            }
        }

        return outputObject;
    }

    /// <summary>
    /// Destroys any earlier spawned player first, so at most one replacement exists. With a prefab,
    /// it deactivates the original player, instantiates the prefab and hands it to PlayerManager;
    /// without one, it reactivates the original and hands it back. Camera scale objects are pooled,
    /// so the previous one is only deactivated, never destroyed.
    /// </summary>
    void ChangeScaleObjects(GameObject newPlayerObject, GameObject newCameraObject)
    {
        if (newPlayerScaleObject != null)
        {
            Destroy(newPlayerScaleObject);
        }

        if (oldPlayerScaleObject == null && PlayerManager.instance_Initialised)
        {
            oldPlayerScaleObject = PlayerManager.instance.player;
        }

        if (newPlayerObject != null)
        {
            if (oldPlayerScaleObject != null)
            {
                oldPlayerScaleObject.SetActive(false);
            }
            newPlayerScaleObject = Instantiate(newPlayerObject);
            if (PlayerManager.instance_Initialised)
            {
                newPlayerScaleObject.SetActive(true);
                PlayerManager.instance.ForcePlayerSet(newPlayerScaleObject.GetComponent<PlayerMovement_Base>());
                newPlayerScaleObject.SetActive(true);
            }
        }
        else
        {
            if (oldPlayerScaleObject != null)
            {
                oldPlayerScaleObject.SetActive(true);
                if (PlayerManager.instance_Initialised)
                {
                    PlayerManager.instance.ForcePlayerSet(oldPlayerScaleObject.GetComponent<PlayerMovement_Base>());
                    oldPlayerScaleObject.SetActive(true);
                }
            }
        }

        if (newCameraScaleObject != null)
        {
            newCameraScaleObject.SetActive(false);               
        }

        if (newCameraObject != null)
        {
            Scene startingScene = newCameraObject.scene;

            newCameraScaleObject = newCameraObject;
            newCameraScaleObject.SetActive(true);
        }
    }

    /// <summary>
    /// Spawns the indicator as a child of this object at the noise position, scales it uniformly
    /// and destroys it after debugIndicatorDuration seconds. WaitForSeconds uses scaled time, so
    /// the indicator stays while the game is paused.
    /// </summary>
    IEnumerator ShowDebugIndicator(Vector3 position, float size)
    {
        if (debugIndicatorPrefab != null)
        {
            GameObject go = Instantiate(debugIndicatorPrefab, position, Quaternion.identity, transform);
            if (go != null)
            {
                go.transform.localScale = new Vector3(size, size, size);
                yield return new WaitForSeconds(debugIndicatorDuration);
                Destroy(go);
            }
        }
    }
}
