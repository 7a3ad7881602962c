// The build's scenes as the host's builders: each creates the scene's objects, adds the game's components
// and sets their serialized fields, as Unity does when it loads the scene. No game logic lives here.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public const string First = "Splash";
    public const string Title = "Title";
    public const string MainMenu = "Main Menu";
    public const string Level = "Dev_Level_1_HilltopCamp_Combined";

    // The project's own layers (its tag manager): those the game's code names, on free user layers; the numbers the code
    // writes or compares itself (9 to 12, 14, 22) are left as they are.
    static readonly Dictionary<int, string> UserLayers = new Dictionary<int, string>
    {
        { 8, "Smellprints" }, { 13, "Footprints" }, { 15, "Smell_AI_Emit" }, { 16, "Trail Trigger" }, { 17, "Interaction Trigger" },
    };

    public static void RegisterAll()
    {
        foreach (var layer in UserLayers) LayerMask.SetUserLayerName(layer.Key, layer.Value);
        // The build's Resources: the camp's map for the notebook, a blank placeholder.
        Resources.Register("LevelMaps/HilltopCamp", new Sprite { name = "HilltopCamp" });
        SceneManager.Register("Splash", Splash);
        SceneManager.Register("Managers", Managers);
        SceneManager.Register(Title, TitleScreen);
        SceneManager.Register(MainMenu, Menu);
        SceneManager.Register(Level, LevelScene);
    }

    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // The scene's plain objects behind a manager's references: every unset engine-type reference (a UI text, an image,
    // an animator, a panel object...) gets a blank object of its own under the manager, as the scene would hold one.
    // A prefab is an asset, not a scene object, and the optional references named in leaveUnset stay empty ("none").
    static T Wired<T>(T component, params string[] leaveUnset) where T : Component
    {
        for (var t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(component) as Object != null
                    || f.Name.EndsWith("Prefab", System.StringComparison.OrdinalIgnoreCase) || System.Array.IndexOf(leaveUnset, f.Name) >= 0) continue;
                if (f.FieldType == typeof(GameObject))
                {
                    var go = new GameObject(f.Name);
                    go.transform.SetParent(component.transform, false);
                    go.SetActive(false);
                    f.SetValue(component, go);
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(Object).Assembly && !f.FieldType.IsAbstract
                    && f.FieldType != typeof(Transform) && f.FieldType != typeof(Camera) && f.FieldType != typeof(Terrain))
                {
                    var go = new GameObject(f.Name);
                    go.transform.SetParent(component.transform, false);
                    f.SetValue(component, go.AddComponent(f.FieldType));
                    if (typeof(UIBehaviour).IsAssignableFrom(f.FieldType)) go.SetActive(false);
                }
            }
        }
        return component;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button MenuButton(string name, Transform parent, string caption)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        Label(name + " Text", button.transform, caption);
        return button;
    }

    static void Splash()
    {
        var splash = Add<RunSplashOperations>("Splash");
        splash.managersSceneName = "Managers";
        splash.mainMenuSceneName = Title;
        splash.mainMenuLoadDelay = 1f;
    }

    // The game's input actions, in the maps and control schemes that KeybindsManager reads.
    public static InputActionAsset GameActions()
    {
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var game = asset.AddActionMap("GameActions");
        var vertical = game.AddAction("MoveVertical", InputActionType.PassThrough);
        vertical.AddCompositeBinding("1DAxis").With("negative", "<Keyboard>/s", "Keyboard").With("positive", "<Keyboard>/w", "Keyboard");
        vertical.AddBinding("<Gamepad>/leftStick/y", "Xbox;PS4");
        var horizontal = game.AddAction("MoveHorizontal", InputActionType.PassThrough);
        horizontal.AddCompositeBinding("1DAxis").With("negative", "<Keyboard>/a", "Keyboard").With("positive", "<Keyboard>/d", "Keyboard");
        horizontal.AddBinding("<Gamepad>/leftStick/x", "Xbox;PS4");
        game.AddAction("LookVertical", InputActionType.PassThrough, "<Mouse>/delta/y", "Keyboard");
        game.AddAction("LookHorizontal", InputActionType.PassThrough, "<Mouse>/delta/x", "Keyboard");
        // Each button: its key, and its pad button (the pad schemes' overrides that KeybindsManager applies replace some).
        foreach (var b in new[] { "Interact:e:buttonWest", "MobilityAction:space:buttonSouth", "Jump:space:buttonSouth", "Dash:leftShift:rightTrigger",
            "ToggleDash:capsLock:leftStickPress", "Slingshot:q:leftTrigger", "SlingshotCancelPull:x:buttonEast", "FireSlingshot:f:rightTrigger",
            "ActiveScent:r:rightShoulder", "DropFromLedge:c:buttonEast", "ClimbUpLedge:space:buttonSouth", "DescendToLedge:c:buttonEast", "ExitWayglass:escape:buttonEast" })
            Button(game, b);
        var toggles = asset.AddActionMap("ToggleActions");
        foreach (var b in new[] { "TogglePause:escape:start", "ToggleNotebook:tab:select", "ToggleMapPanel:m", "ToggleObjectivesPanel:o", "ToggleProgressPanel:p",
            "ToggleDocumentsPanel:j", "ToggleScentsPanel:k", "ToggleBiographiesPanel:b", "NextNotebookTab:period:rightShoulder", "PrevNotebookTab:comma:leftShoulder" })
            Button(toggles, b);
        var gui = asset.AddActionMap("GUIActions");
        foreach (var b in new[] { "MenuConfirm:enter:buttonSouth", "CloseMenu:escape:buttonEast", "ContinueDialog:space:buttonSouth", "SkipAllDialog:backspace:buttonNorth", "MenuViewControls:v:select" })
            Button(gui, b);
        return asset;
    }

    // "Name:key[:padButton]"
    static void Button(InputActionMap map, string binding)
    {
        var parts = binding.Split(':');
        var action = map.AddAction(parts[0], InputActionType.PassThrough, "<Keyboard>/" + parts[1], "Keyboard");
        if (parts.Length > 2) action.AddBinding("<Gamepad>/" + parts[2], "Xbox;PS4");
    }

    // Every manager singleton that the game's code looks up, kept across scene loads. Those that others reach
    // from their Awake or OnEnable come first, as the game's own scene has them awake first.
    static void Managers()
    {
        var root = Add<DoNotDestroyOnLoad>("Managers").transform;
        Wired(Add<ScreenFade>("ScreenFade", root));
        Wired(Add<EventSystem>("EventSystem", root));
        Wired(Add<MasterAudio>("MasterAudio", root));
        Wired(Add<PlaylistController>("PlaylistController", root));

        var input = Add<PlayerInput>("PlayerInput", root);
        input.actions = GameActions();
        input.defaultActionMap = "GameActions";
        input.defaultControlScheme = "Keyboard";
        Add<KeybindsManager>("KeybindsManager", root).playerInput = input;

        DebugPrefabs(Wired(Add<DebugMode>("DebugMode", root)));
        Wired(Add<UIManager>("UIManager", root));
        Wired(Add<CursorManager>("CursorManager", root));
        Wired(Add<ControlManager>("ControlManager", root));
        ControlLookup(Wired(Add<ControlLookupManager>("ControlLookupManager", root)));
        var inventory = Wired(Add<PlayerInventory>("PlayerInventory", root));
        Notebook(root).playerInv = inventory;
        Wired(Add<JournalManager>("JournalManager", root));
        Objectives(Wired(Add<ObjectiveManager>("ObjectiveManager", root)));
        Wired(Add<PlayerManager>("PlayerManager", root));
        var settings = Wired(Add<SettingsManager>("SettingsManager", root));
        // The game's audio mixer: each volume setting (0..1 of its range) reaches it in decibels through the curve, -80 dB to 0 dB.
        settings.myAudioMixer = new UnityEngine.Audio.AudioMixer { name = "Mixer" };
        settings.audioVolumeCurve = AnimationCurve.Linear(0f, -80f, 1f, 0f);
        var icons = Wired(Add<WorldspaceIconManager>("WorldspaceIconManager", root));
        icons.myWorldSpaceIconParent = new GameObject("Worldspace Icons").transform;
        icons.myWorldSpaceIconParent.SetParent(icons.transform, false);
        icons.myAIAwarenessIconParent = new GameObject("AI Awareness Icons").transform;
        icons.myAIAwarenessIconParent.SetParent(icons.transform, false);
        icons.myInteractionIcon = Wired(Add<WSI_InteractIcon>("InteractionIcon", icons.transform));
        // The button-mash prompt that a timeline's TimelineButtonMash puts up while it waits on the key.
        icons.myInteractionMashIcon = Wired(Add<WSI_InteractIcon>("InteractionMashIcon", icons.transform));
        var mobilityIcon = icons.myMobilityActionIcon = Wired(Add<WSI_MobilityActionIcon>("MobilityActionIcon", icons.transform), "secondaryAnimator", "secondaryKeybindIcon");
        // Its second key prompt (a squeeze tunnel's way back), out of sight until a spot names a second key.
        mobilityIcon.secondaryAnimator = Add<Animator>("Secondary Prompt", mobilityIcon.transform);
        mobilityIcon.secondaryAnimator.gameObject.SetActive(false);
        icons.myGroupIcon = Wired(Add<WSI_GroupIcon>("GroupIcon", icons.transform), "keybindIcon");
        // The refugees' waypoint marker: a particle on each waypoint a refugee is sent to, the first one in its own colour.
        var waypointMarker = icons.myWSI_RefugeeWaypoint = Add<WSI_RefugeeWaypoint>("Refugee Waypoint Marker", icons.transform);
        waypointMarker.myParticleSystem = waypointMarker.gameObject.AddComponent<ParticleSystem>();
        waypointMarker.targetPositions = new List<Vector3>();
        waypointMarker.firstColorOverride = Color.yellow;
        // The AI state display: the scene's one label over an AI, copied for each further AI.
        var aiState = Add<WSI_AIState>("AI State", icons.transform);
        aiState.With("myText", Label("AI State Text", aiState.transform));
        aiState.gameObject.SetActive(false);
        icons.permanentAIState = aiState;
        icons.With("myAI_States", new List<WSI_AIState> { aiState });
        // Interactables in the scout's detector range each get an icon of their own over them, small until the scout faces one.
        icons.useWorldSpaceInteractIcons = true;
        icons.defaultInteractIconSprite = new Sprite { name = "Interact" };
        icons.defaultUnfocusedInteractionSprite = new Sprite { name = "Interact Unfocused" };
        var interactIcon = icons.myWorldSpaceInteractionIconPrefab = Add<WSI_WorldspaceInteractIcon>("Worldspace Interact Icon", Prefabs(icons.transform));
        interactIcon.myAnimator = interactIcon.gameObject.AddComponent<Animator>();
        interactIcon.iconImage = Add<Image>("Icon", interactIcon.transform);
        interactIcon.buttonMask = Child("Button Mask", interactIcon.transform, false);
        interactIcon.keybindIcon = Add<Image>("Keybind Icon", interactIcon.buttonMask.transform);
        Wired(interactIcon);
        icons.myAIAwarenessIconPrefab = AwarenessIcon(interactIcon.transform.parent);
        var levelManager = Add<LevelManager>("LevelManager", root);
        levelManager.fallbackLevel = MainMenu;
        // The build's one level; when it is complete the game goes on to the main menu.
        levelManager.sceneAssociations = new List<SceneCompletionAssociation> { new SceneCompletionAssociation { scene = Level, nextScene = MainMenu } };
        Wired(Add<ProgressionManager>("ProgressionManager", root));
        Wired(Add<PlayerDocumentManager>("PlayerDocumentManager", root));
        Wired(Add<PlayerAIGroupManager>("PlayerAIGroupManager", root));
        Wired(Add<AchievementManager>("AchievementManager", root)).NPCsHit = NPCsToHit();
        // The ranks' thresholds: targets hit and points observed, and each act's jam.
        var ranks = Wired(Add<RankManager>("RankManager", root)).With("slingshotRankUnlockTargetsHitForSilverUnlock", 3).With("slingshotRankUnlockTargetsHitForGoldUnlock", 6)
            .With("wayglassPOIsObservedForSilverUnlock", 3).With("wayglassPOIsObservedForGoldUnlock", 6);
        foreach (var act in new[] { "Act1", "Act2", "Act3" }) ranks.With("jamCollectedForSilverUnlock" + act, 100).With("jamCollectedForGoldUnlock" + act, 200);
        // Each rank's uniform for each scout and its wayglass ring and lens, blank placeholders.
        foreach (var rank in new[] { "bronze", "silver", "gold" })
        {
            foreach (var scout in new[] { "Sophia", "Liam" })
                ranks.With(rank + "Uniform" + scout, new Material(Shader.Find("Standard")) { name = rank + " Uniform " + scout });
            ranks.With(rank + "WayglassRingSprite", new Sprite { name = rank + " Wayglass Ring" }).With(rank + "WayglassLensSprite", new Sprite { name = rank + " Wayglass Lens" });
        }
        Scents(Wired(Add<ScentManager>("ScentManager", root)));
        Wired(Add<AITargetManager>("AITargetManager", root));
        Wired(Add<AISquawkManager>("AISquawkManager", root));
        Wired(Add<LevelSaveManager>("LevelSaveManager", root)).With("myLevelData", new[] { new LevelData { name = "Hilltop Camp", sceneName = Level } });
        Wired(Add<SaveManager>("SaveManager", root)).startingScene = Level;
        PauseMenu(root);
        Dialog(root);
        Wired(Add<MailBag>("MailBag", root));
        Wired(ContainerMenu(Add<ContainerInventory>("ContainerInventory", root)));
        Wired(Add<GameSaveManager>("GameSaveManager", root));
        // The FPS analytics' sampling: a sample each second, the last 30 kept, and once 5 are kept a frame rate under three
        // quarters of their average is sent as an event.
        var analytics = Wired(Add<AnalyticsManager>("AnalyticsManager", root));
        analytics.timeBetweenSamples = 1f;
        analytics.fpsSampleHistoryMaxSize = 30;
        analytics.fpsSampleHistoryMinCountToSendHeatmapEvent = 5;
        analytics.minPercentOfAverageFPSToSendHeatmapEvent = 0.75f;
        FootSteps(Wired(Add<FootStepManager>("FootStepManager", root)));
        Wired(Add<RumbleManager>("RumbleManager", root));
        Wired(Add<NarrationManager>("NarrationManager", root));
        Wired(Add<CameraShakeManager>("CameraShakeManager", root));
        Wired(Add<ScoreSheetManager>("ScoreSheetManager", root));

        // One entry per death cause, in the enum's order: the freezing and slough areas take a while, the others are instant.
        var death = Wired(Add<DeathManager>("DeathManager", root));
        death.deathAreaTypeData = new List<DeathManager.DeathAreaTypeData>();
        foreach (DeathManager.PlayerDeathCause cause in System.Enum.GetValues(typeof(DeathManager.PlayerDeathCause)))
            death.deathAreaTypeData.Add(new DeathManager.DeathAreaTypeData
            {
                timeToDeath = cause == DeathManager.PlayerDeathCause.Freezing || cause == DeathManager.PlayerDeathCause.Slough ? 3f : 0f,
                sophiaStartSound = "Sophia_Freezing", liamStartSound = "Liam_Freezing", finishedSound = "Player_Death",
            });
        death.deathCamera.gameObject.AddComponent<DeathCamera>().deathCamera = death.deathCamera;

        // The slingshot's reticle and the wayglass overlay, the earlier acts' import, the plain dialog box, and the AI targets'
        // prefab and tables.
        var slingshot = Add<SlingshotManager>("SlingshotManager", root);
        var reticle = slingshot.myTargetAlignment = Add<TargetAlignment>("Slingshot Reticle", slingshot.transform);
        reticle.myRectTransform = reticle.gameObject.AddComponent<RectTransform>();
        reticle.myTargetImage = reticle.gameObject.AddComponent<Image>();
        reticle.gameObject.SetActive(false);
        Wired(Add<SpyglassManager>("SpyglassManager", root));
        Add<ExternalGameSaveManager>("ExternalGameSaveManager", root);
        var box = Add<DialogBox>("DialogBox", root);
        box.dialogBoxRoot = Child("Dialog Box", box.transform, false);
        box.dialogText = Label("Dialog Box Text", box.dialogBoxRoot.transform);

        // A plain colour for each scent type (the list is indexed by the type's number), as the nose shows what it smells.
        var scents = root.GetComponentInChildren<ScentManager>(true);
        scents.scentColors = new List<Color>();
        foreach (int type in System.Enum.GetValues(typeof(ScentManager.ScentObjectType)))
            while (scents.scentColors.Count <= type) scents.scentColors.Add(Color.white);
        // And a blank icon for each, indexed the same way, which the scent emitters put on their particles.
        scents.scentIconSprites = new List<Sprite>();
        while (scents.scentIconSprites.Count < scents.scentColors.Count)
            scents.scentIconSprites.Add(new Sprite { name = "Scent Icon " + (ScentManager.ScentObjectType)scents.scentIconSprites.Count });

        var targets = root.GetComponentInChildren<AITargetManager>(true);
        targets.aiTargetPrefab = Add<AITarget>("AITarget", Prefabs(targets.transform)).gameObject;
        // Highest first: the party's orders, then the player and refugees an AI sees, then what it hears, smells and tracks,
        // then a looting rat's stash (above the chest it loots, so it carries off what it took).
        var importance = new[] { AITargetManager.AITargetType.TravelTo, AITargetManager.AITargetType.WaitAt, AITargetManager.AITargetType.Player,
            AITargetManager.AITargetType.Refugee, AITargetManager.AITargetType.Sound, AITargetManager.AITargetType.Scent,
            AITargetManager.AITargetType.Trail, AITargetManager.AITargetType.Search, AITargetManager.AITargetType.LootStash,
            AITargetManager.AITargetType.LootableObject, AITargetManager.AITargetType.AIWander };
        targets.typeImportanceList = new List<AITargetTypeImportance>();
        for (int i = 0; i < importance.Length; i++) targets.typeImportanceList.Add(new AITargetTypeImportance(importance[i], importance.Length - i));
        // A refugee's squawk as it takes each of the party's targets.
        root.GetComponentInChildren<AISquawkManager>(true).aiSquawkAssociations = new List<SquawkAssociation>
        {
            new SquawkAssociation { race = AIEnum.AIRace.Mouse, state = AIEnum.AIState.travelToTarget, behaviour = AIEnum.AIBehaviours.setTravelTarget, defaultSquawkSound = "RefugeeOnMyWay" },
            new SquawkAssociation { race = AIEnum.AIRace.Mouse, state = AIEnum.AIState.waitAtTarget, behaviour = AIEnum.AIBehaviours.travelToTarget, defaultSquawkSound = "RefugeeWillWait" },
            new SquawkAssociation { race = AIEnum.AIRace.Mouse, state = AIEnum.AIState.followPlayer, behaviour = AIEnum.AIBehaviours.followPlayer, defaultSquawkSound = "RefugeeFollowing" },
        };
    }

    // A holder for prefabs: out of play itself, so that the copies made of what it holds come out active.
    static Transform Prefabs(Transform parent)
    {
        return Child("Prefabs", parent, false).transform;
    }

    // A rat's awareness icon, kept over the rat on screen: the warning fill (heard, smelled, tracked), the danger fill (seen) and the
    // sense's icon, a blank sprite for each AwarenessType.
    static AIAwarenessIcon AwarenessIcon(Transform prefabs)
    {
        var icon = Add<AIAwarenessIcon>("AI Awareness Icon", prefabs);
        icon.myAnimator = icon.gameObject.AddComponent<Animator>();
        icon.warningFillSprite = Add<Image>("Warning Fill", icon.transform);
        icon.dangerFillSprite = Add<Image>("Danger Fill", icon.transform);
        icon.iconSprite = Add<Image>("Icon", icon.transform);
        icon.iconSprites = new List<Sprite>();
        foreach (var type in System.Enum.GetNames(typeof(AIAwarenessIcon.AwarenessType))) icon.iconSprites.Add(new Sprite { name = type });
        icon.myScreenAlignment = icon.gameObject.AddComponent<ScreenAlignment>();
        icon.myScreenAlignment.targetTransformOffset = Vector3.up * 1.5f;
        icon.myScreenAlignment.distanceScaler = new AnimationCurve(); // no keys: the icon keeps its size at any distance
        return icon;
    }

    // The prompts' key names, looked up by the names KeybindsManager gives the bound controls (spaces dropped): every
    // key and mouse button a key can be bound to, and the pad controls that the actions use, after the pad scheme's name.
    static void ControlLookup(ControlLookupManager lookup)
    {
        var table = new List<ControlBinding>();
        void Entry(string input, string name) { table.Add(new ControlBinding(new List<string> { input.Replace(" ", "") }, name) { shortName = name }); }
        for (char c = 'A'; c <= 'Z'; c++) Entry(c.ToString(), c.ToString());
        for (char c = '0'; c <= '9'; c++) Entry(c.ToString(), c.ToString());
        foreach (var key in new[] { "Space", "Enter", "Escape", "Tab", "Backspace", "Left Shift", "Right Shift", "Left Ctrl", "Right Ctrl",
            "Left Alt", "Right Alt", "Caps Lock", "Period", "Comma", "Slash", "Backslash", "Semicolon", "Quote", "Backquote", "Minus",
            "Equals", "Left Bracket", "Right Bracket", "Up Arrow", "Down Arrow", "Left Arrow", "Right Arrow", "Left Button",
            "Right Button", "Middle Button" })
            Entry(key, key);
        var pad = new[] { "Left Stick/X:Left Stick:Left Stick", "Left Stick/Y:Left Stick:Left Stick", "Left Stick Press:LS:L3",
            "Left Shoulder:LB:L1", "Right Shoulder:RB:R1", "Left Trigger:LT:L2", "Right Trigger:RT:R2", "Button South:A:Cross",
            "Button East:B:Circle", "Button West:X:Square", "Button North:Y:Triangle", "Start:Menu:Options", "Select:View:Share" };
        foreach (var control in pad)
        {
            var names = control.Split(':');
            Entry("Xbox" + names[0], names[1]);
            Entry("PS4" + names[0], names[2]);
        }
        lookup.With("bindingMaps", table);
    }

    // The debug mode's prefabs: the marker that it shows where a noise is made, scaled to the noise, and the fly cam, out of
    // play until the debug window turns it on: a body that the move axes fly, with a virtual camera over the level's cameras.
    static void DebugPrefabs(DebugMode debug)
    {
        var prefabs = Prefabs(debug.transform);
        debug.debugIndicatorPrefab = Add<MeshRenderer>("Debug Indicator", prefabs).gameObject;
        var flyCam = Add<DebugFlyCamBody>("Debug Fly Cam", prefabs);
        flyCam.gameObject.SetActive(false);
        flyCam.myCamera = Add<Cinemachine.CinemachineVirtualCamera>("Fly Cam", flyCam.transform);
        flyCam.myCamera.Priority = 100;
        flyCam.myPOV = flyCam.myCamera.gameObject.AddComponent<Cinemachine.CinemachinePOV>();
        debug.debugFlyCamPrefab = flyCam.gameObject;
        // The window's scales: none for Mouse (the level's own scout); for Human and Badger a scout of that size at the level's
        // start, and a virtual camera as far back as the scout is large, which follows and looks at whichever scout is the player.
        debug.playerScalePrefabs = new List<GameObject> { null };
        debug.cameraScalePrefabs = new List<GameObject> { null };
        foreach (var scale in new[] { DebugMode.CharacterScale.Human, DebugMode.CharacterScale.Badger })
        {
            float size = (float)scale / (float)DebugMode.CharacterScale.Mouse;
            var scout = Player("Sophia " + scale, PlayerManager.Character.Sophia, new Vector3(0f, 0.05f, 0f), prefabs).gameObject;
            scout.transform.localScale = Vector3.one * size;
            debug.playerScalePrefabs.Add(scout);
            var view = Add<Cinemachine.CinemachineVirtualCamera>(scale + " Camera", prefabs);
            view.transform.position = new Vector3(0f, 3f, -6f) * size;
            var follow = view.gameObject.AddComponent<CinemachineVCamAutoAssignPlayer>();
            follow.cmCamera = view;
            follow.assignFollow = follow.assignLookAt = true;
            debug.cameraScalePrefabs.Add(view.gameObject);
        }
    }

    // One entry for each scent, unknown until the scout learns it, with the serializer's default notes.
    static void Scents(ScentManager scents)
    {
        scents.scentTypeNotes = new List<ScentManager.ScentObjectData>();
        foreach (ScentManager.ScentObjectType type in System.Enum.GetValues(typeof(ScentManager.ScentObjectType)))
            scents.scentTypeNotes.Add(new ScentManager.ScentObjectData { name = type.ToString(), myType = type,
                highNote = new ScentManager.NoteData(), midNote = new ScentManager.NoteData(), lowNote = new ScentManager.NoteData() });
    }

    // A surface for each of the generic terrain types, tagged by the type's name, and its step sound; an unknown surface takes
    // the default steps, and "Terrain" is read from the terrain's textures.
    static void FootSteps(FootStepManager steps)
    {
        steps.defaultFootStepGroup = "Footsteps";
        var tags = new List<TagStringAssociation>();
        var sounds = new List<TagInformationAssociation>();
        foreach (TerrainTags type in System.Enum.GetValues(typeof(TerrainTags)))
        {
            if (type == TerrainTags.Unknown || type == TerrainTags.Terrain) continue;
            tags.Add(new TagStringAssociation { tag = type.ToString(), terrainTag = type });
            sounds.Add(new TagInformationAssociation { terrainTag = type, audioSoundGroup = "Footsteps_" + type });
        }
        steps.With("tagStringAssociations", tags).With("tagAudioClipAssociations", sounds);
    }

    // The steps of Slingshot_Shenanigans: the nine refugees that the code names.
    static List<MultiStepAchievement.Step> NPCsToHit()
    {
        var steps = new List<MultiStepAchievement.Step>();
        foreach (var npc in new[] { "Coyle", "Fraybie", "Laban", "Robin", "Rootsworth", "Tussa", "Ichabod", "Belladora", "Dorabella" })
            steps.Add(new MultiStepAchievement.Step(npc));
        return steps;
    }

    // A page of a menu, hidden until its panel manager shows it.
    static Panel Page(string name, Transform parent)
    {
        return Child(name, parent, false).AddComponent<Panel>();
    }

    // The container menu: a page listing the opened container's items and one listing the player's, each an ItemList of
    // the game's ItemListing entries; the contents page has the take-all button, and both switch over and close.
    static ContainerInventory ContainerMenu(ContainerInventory containers)
    {
        containers.myMainObject = Add<Canvas>("Container Menu", containers.transform).gameObject;
        containers.myMainObject.SetActive(false);
        var pages = containers.myPanelManager = containers.myMainObject.AddComponent<PanelManager>();
        var entries = Prefabs(containers.transform);
        Panel ListPage(string name, string other, bool take, out ItemList list)
        {
            var page = Page(name, pages.transform);
            list = Add<ItemList>(name + " List", page.transform);
            var entry = MenuButton(name + " Entry", entries, "");
            var listing = entry.gameObject.AddComponent<ItemListing>();
            listing.itemNameLabel = entry.GetComponentInChildren<Text>(true);
            listing.myButtonSelectable = entry;
            entry.onClick.AddPersistentListener(take ? listing.TakeItem : listing.PutItem);
            list.itemListingPrefab = entry.gameObject;
            MenuButton(other, page.transform, other).onClick.AddListener(containers.SwitchContainerMode);
            MenuButton("Close", page.transform, "Close").onClick.AddListener(list.CloseContainer);
            return page;
        }
        var contents = ListPage(containers.containerContentsPanelName = "Container Contents", "Put Items", true, out containers.containerContentsItemList);
        pages.panels = new[] { contents, ListPage(containers.playerContainerPanelName = "Player Items", "Container Items", false, out containers.playerContainerItemList) };
        MenuButton("Take All", contents.transform, "Take All").onClick.AddListener(containers.containerContentsItemList.TakeAllItems);
        return containers;
    }

    // The pause menu: a root panel with the pause buttons and the settings pages, shown by PauseManager over any pausable scene.
    static void PauseMenu(Transform root)
    {
        var pause = Add<PauseManager>("PauseManager", root);
        pause.unpausableScenes = new List<string> { First, Title };
        pause.baseMenu = Add<Canvas>("Pause Menu", pause.transform).gameObject;
        pause.baseMenu.SetActive(false);
        var panels = Add<BreadcrumbPanelManager>("Pause Panels", pause.baseMenu.transform);
        pause.rootPanelManager = panels;
        var main = Add<Panel>("Pause Panel", panels.transform);
        var resume = MenuButton("Resume", main.transform, "Resume");
        resume.onClick.AddListener(pause.Unpause);
        MenuButton("Settings", main.transform, "Settings").onClick.AddListener(() => panels.LoadPanel("Settings Panel"));
        var toMenu = MenuButton("Return To Main Menu", main.transform, "Return to Main Menu");
        toMenu.onClick.AddListener(toMenu.gameObject.AddComponent<ReturnToMainMenuAnalyticsCaller>().MakeAnalyticsCall);
        var loader = toMenu.gameObject.AddComponent<LoadScene>();
        loader.levelName = MainMenu;
        toMenu.onClick.AddListener(loader.LoadMyScene);
        pause.returnToMainMenuButton = toMenu.gameObject;
        pause.initialSelection = resume;

        panels.panels = SettingsPages(panels, main);
        Wired(pause);
    }

    // The dialog box (the animator's object) with the speakers' names and portraits, the line and the responses; a response is
    // the game's DialogChoice on a button. The level's story is Player/Dialog/HilltopCamp.json, in the Ink stand-in's format.
    static void Dialog(Transform root)
    {
        var dialog = Add<DialogManager>("DialogManager", root);
        dialog.With("sceneInkAssociations", new List<SceneInkDialogAssociation> { new SceneInkDialogAssociation { scene = Level,
            defaultInk = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Dialog", "HilltopCamp.json"))) } });
        var box = dialog.dialogAnimator = Add<Animator>("Dialog Box", dialog.transform);
        dialog.nPCLabel = Label("NPC Name", box.transform);
        dialog.nPCPortrait = Add<Image>("NPC Portrait", box.transform);
        dialog.pCLabel = Label("PC Name", box.transform);
        dialog.pCPortrait = Add<Image>("PC Portrait", box.transform);
        dialog.message = Label("Message", box.transform);
        dialog.pCResponse = Add<GridLayoutGroup>("Responses", box.transform);
        // The reminder over the responses while the story waits for a choice, out of sight until shown, and the chapter title a
        // line names (the manager hides it as it starts, and shows it when a title comes).
        dialog.reminderPanel = Child("Reminder", box.transform, false);
        dialog.reminderText = Label("Reminder Text", dialog.reminderPanel.transform);
        dialog.chapterAnimator = Add<Animator>("Chapter Title", dialog.transform);
        dialog.chapterText = Label("Chapter Text", dialog.chapterAnimator.transform);
        // The favour meter: three hearts, each with its half and full image, out of sight until a line turns it on.
        dialog.health = Child("Favor Meter", box.transform, false);
        var hearts = dialog.health.AddComponent<DialogGameHeartController>();
        for (int i = 1; i <= 3; i++)
        {
            var heart = Add<DialogGameHeart>("Heart " + i, dialog.health.transform);
            heart.With("halfHeart", Add<Image>("Half Heart", heart.transform).gameObject).With("fullHeart", Add<Image>("Full Heart", heart.transform).gameObject);
            hearts.With("heart" + i, heart);
        }
        dialog.With("heartController", hearts);
        var prefabs = Prefabs(dialog.transform);
        dialog.choicePrefab = Response("Response", prefabs);
        dialog.mvpChoicePrefab = Response("MVP Response", prefabs);
        Wired(dialog);
    }

    static GameObject Response(string name, Transform parent)
    {
        var button = MenuButton(name, parent, "");
        button.gameObject.AddComponent<DialogChoice>().choiceText = button.GetComponentInChildren<Text>(true);
        return button.gameObject;
    }

    // The actions that the keybinds page rebinds: the move keys and every button action that KeybindsManager registers.
    static readonly string[] Rebindable = { "MoveForward", "MoveBackward", "MoveLeft", "MoveRight", "Interact", "MobilityAction", "Jump",
        "Dash", "ToggleDash", "Slingshot", "SlingshotCancelPull", "FireSlingshot", "ActiveScent", "DropFromLedge", "ClimbUpLedge",
        "DescendToLedge", "ExitWayglass", "TogglePause", "ToggleNotebook", "ToggleMapPanel", "ToggleObjectivesPanel", "ToggleProgressPanel",
        "ToggleDocumentsPanel", "ToggleScentsPanel", "ToggleBiographiesPanel", "NextNotebookTab", "PrevNotebookTab", "MenuConfirm",
        "CloseMenu", "ContinueDialog", "SkipAllDialog", "MenuViewControls" };

    static AutoLoadToggle SettingToggle(SettingsManager.SettingType type, Transform page)
    {
        var setting = Add<AutoLoadToggle>(type.ToString(), page);
        setting.saveToggle = type;
        setting.myToggle = setting.gameObject.AddComponent<Toggle>();
        setting.myToggle.onValueChanged.AddListener(_ => setting.ChangeToggleSetting());
        return setting;
    }

    // A settings dropdown, which the game's operator steps with the move keys while it is selected.
    static T Choice<T>(string name, Transform page) where T : DropdownOperator
    {
        var choice = Add<T>(name, page);
        choice.dropdownMenu = choice.gameObject.AddComponent<Dropdown>();
        var selection = choice.gameObject.AddComponent<ButtonSelectionEvents>();
        selection.onSelect.AddListener(choice.Selected);
        selection.onDeselect.AddListener(choice.Deselected);
        return choice;
    }

    // The settings panel opens the graphics, sound, controls and keybinds pages. Each page's Apply button gives modalSettingsControl
    // the page's apply action, which saves through the page's SaveSettings; its Reset Defaults button asks to reset its category.
    static Panel[] SettingsPages(BreadcrumbPanelManager panels, Panel main)
    {
        var settings = Page("Settings Panel", panels.transform);
        var modal = settings.gameObject.AddComponent<modalSettingsControl>();
        var graphics = Page("Graphics Panel", panels.transform);
        var controls = Page("Controls Panel", panels.transform);
        var keybinds = Page("Keybinds Panel", panels.transform);
        var keybindCheck = keybinds.gameObject.AddComponent<CheckCurrentKeybinds>();
        var sound = Page("Sound Panel", panels.transform);
        MenuButton("Graphics", settings.transform, "Graphics").onClick.AddListener(() => panels.LoadPanel(graphics.name));
        MenuButton("Sound", settings.transform, "Sound").onClick.AddListener(() => panels.LoadPanel(sound.name));
        MenuButton("Controls", settings.transform, "Controls").onClick.AddListener(() => panels.LoadPanel(controls.name));
        var toKeybinds = MenuButton("Keybinds", settings.transform, "Keybinds");
        toKeybinds.onClick.AddListener(keybindCheck.VerifyKeybinds);
        toKeybinds.onClick.AddListener(() => panels.LoadPanel(keybinds.name));
        MenuButton("Back", settings.transform, "Back").onClick.AddListener(panels.Backtrace);

        var video = graphics.gameObject.AddComponent<GraphicsPanel>();
        modal.videoPanelSave = graphics.gameObject.AddComponent<SaveSettings>();
        video.resDD = Choice<ResolutionDropdown>("Resolution", graphics.transform);
        video.qualDD = Choice<QualityDropdown>("Quality", graphics.transform);
        // The FPS cap: 30, 60 or none; it starts at the default 60.
        video.fpsSlider = Add<Slider>("FPS Cap", graphics.transform).With("m_MaxValue", 2f).With("m_WholeNumbers", true);
        video.fpsSlider.value = 1f;
        video.fsToggle = Add<FullScreenToggle>("Full Screen", graphics.transform);
        video.fsToggle.resDropdown = video.resDD;
        video.fsToggle.myToggle = video.fsToggle.gameObject.AddComponent<Toggle>();
        video.fsToggle.myToggle.isOn = true;
        video.fsToggle.myToggle.onValueChanged.AddListener(_ => video.fsToggle.Toggled());
        video.vsToggle = Add<VSyncToggle>("VSync", graphics.transform);
        video.vsToggle.myToggle = video.vsToggle.gameObject.AddComponent<Toggle>();
        foreach (var type in new[] { SettingsManager.SettingType.GodRaysEnabled, SettingsManager.SettingType.PostProcessingEnabled,
            SettingsManager.SettingType.AmbientOcclusionEnabled, SettingsManager.SettingType.ColorGrating })
            SettingToggle(type, graphics.transform);

        // The sound page: a slider for each volume (0 to 100), which changes its setting and shows it again as the page opens.
        modal.audioPanelSave = sound.gameObject.AddComponent<SaveSettings>();
        foreach (var type in new[] { SettingsManager.SettingType.MasterVolume, SettingsManager.SettingType.MusicVolume,
            SettingsManager.SettingType.SoundEffectVolume, SettingsManager.SettingType.DialogVolume })
        {
            var volume = Add<Slider>(type.ToString(), sound.transform).With("m_MaxValue", 100f).With("m_WholeNumbers", true);
            volume.onValueChanged.AddListener(v => SettingsManager.instance.ChangeSetting(type, (int)v));
            sound.panelShowingStateChanged += showing => { if (showing) volume.value = SettingsManager.instance.GetSetting(type); };
        }

        modal.controlPanelSave = controls.gameObject.AddComponent<SaveSettings>();
        foreach (var type in new[] { SettingsManager.SettingType.InvertMouseY, SettingsManager.SettingType.InvertMouseX,
            SettingsManager.SettingType.ShowSubtitles, SettingsManager.SettingType.ControlTooltips })
            SettingToggle(type, controls.transform);
        var schemes = Add<ControllerSchemeSelector>("Controller Scheme", controls.transform);
        schemes.schemeNameLabel = Add<TMPro.TextMeshProUGUI>("Controller Scheme Name", schemes.transform);
        foreach (var scheme in new[] { "Default", "Shortcut", "Boomerang", "Hyper" })
            schemes.schemeDisplays.Add(Add<Image>(scheme, schemes.transform).gameObject);
        // The controls overview: the key of each of the scout's main actions.
        foreach (var action in new[] { "Jump", "Interact", "Dash", "ActiveScent", "Slingshot" })
        {
            var prompt = Add<DynamicButtonPromptLabel>(action, controls.transform);
            prompt.label = prompt.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            prompt.buttonName = action;
        }

        modal.keybindPanelSave = keybinds.gameObject.AddComponent<SaveSettings>();
        var cover = Page("Rebind Cover", keybinds.transform);
        Label("Rebind Prompt", cover.transform, "Press a key");
        foreach (var action in Rebindable)
        {
            var row = Add<Button>(action, keybinds.transform);
            row.gameObject.AddComponent<Image>();
            var rebind = row.gameObject.AddComponent<RebindKeyButton>();
            rebind.keyName = action;
            rebind.myLabel = Label(action + " Key", row.transform);
            rebind.rebindCover = cover;
            row.onClick.AddListener(rebind.Rebind);
        }

        // The modal canvas that asks before a reset: its confirm button holds the ResetDefaultsButton, which the asking page
        // sets to its category; confirm and cancel both close it and give the selection back to the page's button.
        var ask = Add<ModalCanvasManager>("Modal Canvas", panels.transform.parent);
        ask.resetDefaultsModal = Child("Reset Defaults Modal", ask.transform, false);
        ask.resetDefaultsText = Label("Reset Defaults Question", ask.resetDefaultsModal.transform);
        var confirm = MenuButton("Confirm", ask.resetDefaultsModal.transform, "Confirm");
        ask.resetDefaultsButton = confirm.gameObject.AddComponent<ResetDefaultsButton>();
        confirm.onClick.AddListener(ask.resetDefaultsButton.UseMe);
        confirm.onClick.AddListener(ask.CloseModal);
        var cancel = MenuButton("Cancel", ask.resetDefaultsModal.transform, "Cancel");
        cancel.onClick.AddListener(ask.CloseModal);
        ask.initialSelection = cancel;

        foreach (var (page, apply, category) in new[] { (graphics, "applyVideo", ResetDefaultsButton.SettingsCategory.Graphics),
            (sound, "applySound", ResetDefaultsButton.SettingsCategory.Sound),
            (controls, "applyControls", ResetDefaultsButton.SettingsCategory.Controls), (keybinds, "applyKeybinds", ResetDefaultsButton.SettingsCategory.Keybinds) })
        {
            MenuButton("Apply", page.transform, "Apply").onClick.AddListener(() => modal.inputModalAction(apply));
            var reset = MenuButton("Reset Defaults", page.transform, "Reset Defaults");
            var defaults = reset.gameObject.AddComponent<ActivateModalButton>();
            defaults.settingsDefaultCategory = category;
            defaults.returnItem = reset;
            reset.onClick.AddListener(defaults.UseMe);
            MenuButton("Back", page.transform, "Back").onClick.AddListener(panels.Backtrace);
        }
        return new[] { main, settings, graphics, controls, keybinds, sound };
    }

    // The objectives that the level's story gives (Player/Dialog/HilltopCamp.json) and their icons. The lookout's 101 has two
    // stages, each with the level's ObjectiveMarker of its stage: the old mill on the way, then the far ridge.
    static void Objectives(ObjectiveManager objectives)
    {
        var stages = new List<ObjectiveManager.ObjectiveData>();
        for (int stage = 0; stage < 2; stage++)
            stages.Add(new ObjectiveManager.ObjectiveData { myTransforms = new List<Transform>(), iconPrefabs = new List<ScreenAlignment>() });
        objectives.objectives = new List<Objective> { new Objective { id = 101, objectiveData = stages } };
        var prefabs = Prefabs(objectives.transform);
        ScreenAlignment Icon(string name)
        {
            var icon = Add<Image>(name, prefabs).gameObject.AddComponent<ScreenAlignment>();
            icon.distanceScaler = new AnimationCurve(); // no keys: the icon keeps its size at any distance
            return icon;
        }
        objectives.objectiveIconPrefab = Icon("Objective Icon");
        objectives.optionalObjectiveIconPrefab = Icon("Optional Objective Icon");
        // The wayglass's mark: an icon on the objectives' canvas over the spot a wayglass target marks, out of sight until one does.
        var mark = objectives.wayglassObjectiveData.icon = Add<Image>("Wayglass Objective Icon", objectives.parentCanvas.transform).gameObject.AddComponent<ScreenAlignment>();
        mark.distanceScaler = new AnimationCurve(); // no keys: the icon keeps its size at any distance
        mark.gameObject.SetActive(false);
    }

    // The notebook: a canvas group holding a tab (the toggle the manager selects) and a page per NotebookPanel, each page
    // with the game's component that fills it; the panel keys switch the pages.
    static NotebookManager Notebook(Transform root)
    {
        var notebook = Add<NotebookManager>("NotebookManager", root);
        notebook.mainCanvasGroup = Add<CanvasGroup>("Notebook", notebook.transform);
        var book = notebook.mainCanvasGroup.gameObject;
        book.SetActive(false);
        var prefabs = Prefabs(notebook.transform);
        // The toast: the animator on the notebook's own object shows while popups are queued; each time its clip ends, the clip's
        // event takes the shown popup off the queue, until none is left and it goes back to Hidden.
        notebook.popupText = Add<TMPro.TextMeshProUGUI>("Popup Text", notebook.transform);
        notebook.toastAnimator = notebook.gameObject.AddComponent<Animator>();
        var toast = notebook.toastAnimator.runtimeAnimatorController = new RuntimeAnimatorController();
        toast.AddParameter("PopupStack", AnimatorControllerParameterType.Int);
        toast.AddState("Hidden");
        var shown = new AnimationClip("Toast", 3f);
        shown.AddEvent(new AnimationEvent { time = 2.9f, functionName = "RemoveTopPopup" });
        toast.AddState("Showing", shown);
        toast.AddTransition("Hidden", "Showing", "PopupStack");
        toast.AddTransition("Showing", "Hidden", "PopupStack", false);
        notebook.panels = book.AddComponent<PanelManager>();
        var pages = notebook.panels.panels = new Panel[6];
        var tabFields = new[] { "map", "objective", "progress", "documents", "scents", "biographies" };
        var names = new[] { "Map", "Objectives", "Progress", "Documents", "Scents", "Biographies" };
        for (int i = 0; i < pages.Length; i++)
        {
            notebook.With(tabFields[i] + "PanelButton", Add<Toggle>(names[i] + " Tab", book.transform));
            pages[i] = Add<Panel>(names[i] + "Panel", book.transform);
            Label(names[i] + " Title", pages[i].transform, names[i]);
            pages[i].gameObject.SetActive(false);
        }
        // The map page: the level's map image and, over it, the camp's areas, each shown once revealed.
        var map = pages[0].gameObject.AddComponent<NotebookMapPanel>();
        notebook.sceneMapRelations = new[] { new SceneMapRelation { scene = Level, mapImageName = "HilltopCamp" } };
        notebook.mapImage = Add<Image>("Map Image", pages[0].transform);
        map.hilltopMapFogsRoot = Child("Hilltop Map Areas", pages[0].transform, false);
        foreach (var (id, area) in new[] { (1, "Hilltop Camp"), (2, "Old Mill"), (3, "Far Ridge") })
        {
            var fog = Add<Image>(area, map.hilltopMapFogsRoot.transform);
            Label(area + " Name", fog.transform, area);
            fog.gameObject.SetActive(false);
            map.hilltopMapFogs.Add(fog.gameObject.AddComponent<MapFog>().With("_fogID", id));
        }
        notebook.With("myMapPanel", Wired(map));

        var objectives = pages[1].gameObject.AddComponent<NotebookObjectivePanel>();
        objectives.entryPrefab = Add<NotebookObjectiveEntry>("Objective Entry", prefabs);
        objectives.entryPrefab.icon = Add<Image>("Objective Icon", objectives.entryPrefab.transform);
        objectives.entryPrefab.text = Add<TMPro.TextMeshProUGUI>("Objective Text", objectives.entryPrefab.transform);
        objectives.entryPrefab.layoutGroup = objectives.entryPrefab.gameObject.AddComponent<HorizontalLayoutGroup>();
        objectives.entryHolder = Child("Objective Entries", pages[1].transform);
        objectives.entitiyGroupCanvas = objectives.entryHolder.AddComponent<CanvasGroup>();
        objectives.mainObjectiveSprite = new Sprite { name = "Main Objective" };
        objectives.optionalObjectiveSprite = new Sprite { name = "Optional Objective" };

        var progress = pages[2].gameObject.AddComponent<NotebookProgressPanel>().With("myPanel", pages[2]);
        foreach (var kind in new[] { "Lore", "Riddles", "Memoirs", "Jam", "Scents", "Biographies" })
            progress.With("level" + kind + "Text", Label(kind + " In Level", pages[2].transform)).With("game" + kind + "Text", Label(kind + " In Game", pages[2].transform));
        Wired(progress);

        var lore = notebook.loreUIManager = Add<DocumentUIManager>("LoreUIManager", pages[3].transform);
        lore.myType = DocumentType.Lore;
        var entry = MenuButton("Lore Entry", prefabs, "");
        var entryUI = entry.gameObject.AddComponent<DocumentEntryUI>();
        entryUI.title = entry.GetComponentInChildren<Text>(true);
        entryUI.mySelectable = entry;
        lore.textDisplay = entry.gameObject;
        // The document viewer over the list, with the document's image, whose Back closes it.
        lore.documentImageHolder = Child("Document Viewer", lore.transform, false);
        lore.documentImage = Add<Image>("Document Image", lore.documentImageHolder.transform);
        MenuButton("Document Back", lore.documentImageHolder.transform, "Back").onClick.AddListener(lore.HideDocument);
        Wired(lore);

        // The scents page: a row of up to four entries for each scent, a known one with its name and icon; its button opens the
        // scent's details (icon, name, the wisps coloured by its notes' trail materials, the note lines), whose Back closes them.
        var scents = pages[4].gameObject.AddComponent<KnownScentsIconDisplay>();
        var scentEntry = MenuButton("Scent Entry", prefabs, "");
        var scentEntryUI = scentEntry.gameObject.AddComponent<ScentEntryUI>();
        scentEntryUI.title = scentEntry.GetComponentInChildren<Text>(true);
        scentEntryUI.buttonImage = scentEntry.GetComponent<Image>();
        scentEntryUI.mySelectable = scentEntry;
        scentEntry.onClick.AddPersistentListener(scentEntryUI.ShowScent);
        scents.scentEntry = scentEntry.gameObject;
        scents.horizontalLayout = Add<HorizontalLayoutGroup>("Scent Row", prefabs).gameObject;
        scents.scentSprites = new List<Sprite>();
        for (int i = 0; i <= 63; i++) scents.scentSprites.Add(new Sprite { name = "Scent Icon " + i });
        scents.scentTrailMaterials = new List<Material>();
        for (var note = ScentManager.ScentNoteType.Earthy; note <= ScentManager.ScentNoteType.Woody; note++)
            scents.scentTrailMaterials.Add(new Material(Shader.Find("Standard")) { name = note + " Trail", color = new Color((int)note / 15f, 1f - (int)note / 15f, 0.5f) });
        var scentDetails = scents.scentDetailsUI = Add<ScentDetailsUI>("Scent Details", pages[4].transform);
        scents.scentDetailsRoot = scentDetails.gameObject;
        scentDetails.scentIcon = Add<Image>("Scent Icon", scentDetails.transform);
        scentDetails.scentLabel = Label("Scent Name", scentDetails.transform);
        scentDetails.lowWisp = Add<Image>("Low Wisp", scentDetails.transform);
        scentDetails.midWisp = Add<Image>("Mid Wisp", scentDetails.transform);
        scentDetails.highWisp = Add<Image>("High Wisp", scentDetails.transform);
        scentDetails.scentNote1 = Label("Scent Note 1", scentDetails.transform);
        scentDetails.scentNote2 = Label("Scent Note 2", scentDetails.transform);
        scentDetails.scentNote3 = Label("Scent Note 3", scentDetails.transform);
        MenuButton("Scent Details Back", scentDetails.transform, "Back").onClick.AddListener(scents.HideScent);
        scents.scentDetailsRoot.SetActive(false);
        Wired(scents);
        // The biographies page: an entry for each scout, a button reading the scout's name (its row text) that shows the portrait
        // and the name on two lines, and opens the biography's details.
        var biographies = pages[5].gameObject.AddComponent<NotebookBiographyPanel>();
        var bioEntry = Add<Button>("Biography Entry", prefabs);
        bioEntry.gameObject.AddComponent<Text>();
        var bioEntryUI = bioEntry.gameObject.AddComponent<BiographyEntryUI>();
        bioEntryUI.title = Label("Biography Entry Text", bioEntry.transform);
        bioEntryUI.buttonImage = Add<Image>("Biography Portrait", bioEntry.transform);
        bioEntryUI.mySelectable = bioEntry;
        bioEntry.onClick.AddPersistentListener(bioEntryUI.ShowDocument);
        biographies.biographyEntryPrefab = bioEntry.gameObject;
        biographies.biographyEntryParent = Add<RectTransform>("Biography Entries", pages[5].transform);
        biographies.myCanvasGroup = biographies.biographyEntryParent.gameObject.AddComponent<CanvasGroup>();
        biographies.biographyDetailsUI = BiographyDetails(pages[5].transform, biographies);
        biographies.biographyDetailsRoot = biographies.biographyDetailsUI.gameObject;
        Wired(biographies);
        notebook.biographyData = new List<BiographyData>
        {
            Biography(BiographyData.Character.Sophia_Ryemaid, "A scout of the hilltop camp, with the keenest nose among the mice.",
                BiographyData.Temperament.Knight, BiographyData.Temperament.Philosopher, BiographyData.LoveLanguage.QualityTime, BiographyData.CoreValue.Sage, BiographyData.CoreValue.Shepherd),
            Biography(BiographyData.Character.Liam_Rivermouse, "A scout of the hilltop camp, who knows every path down to the river.",
                BiographyData.Temperament.Jester, BiographyData.Temperament.Warden, BiographyData.LoveLanguage.ActsOfService, BiographyData.CoreValue.Scholar, BiographyData.CoreValue.King),
        };
        // The biography cards' art and the locked and unknown faces, blank placeholders.
        foreach (var card in new[] { "unknownPreference", "lockedCardSprite", "jesterSprite", "knightSprite", "philosopherSprite", "wardenSprite",
            "actsOfServiceSprite", "giftsSprite", "qualityTimeSprite", "wordsOfAffirmationSprite", "kingSprite", "sageSprite", "scholarSprite", "shepherdSprite" })
            notebook.With(card, new Sprite { name = card });
        return Wired(notebook);
    }

    // A biography's details over the list: the name, text, portrait and icon, and the five cards (two temperaments, the love
    // language, two core values), each a button that focuses it; Back closes the details.
    static BiographyDetailsUI BiographyDetails(Transform page, NotebookBiographyPanel biographies)
    {
        var details = Add<BiographyDetailsUI>("Biography Details", page);
        details.nameLabel = Label("Biography Name", details.transform);
        details.biographyText = Label("Biography Text", details.transform);
        details.characterPortrait = Add<Image>("Portrait", details.transform);
        details.characterIcon = Add<Image>("Icon", details.transform);
        var cards = new[] { "Temperament 1", "Temperament 2", "Love Language", "Core Value 1", "Core Value 2" };
        var images = new[] { "temperament1Image", "temperament2Image", "loveLanguageImage", "coreValue1Image", "coreValue2Image" };
        for (int i = 0; i < cards.Length; i++)
        {
            var card = Add<Button>(cards[i] + " Card", details.transform);
            details.With(images[i], card.gameObject.AddComponent<Image>());
            int number = i + 1;
            card.onClick.AddListener(() => details.SelectCard(number));
            if (i == 0) details.startSelectedCard = card;
        }
        details.focusedCardImage = Add<Image>("Focused Card", details.transform);
        details.focusedCardDescription = Label("Focused Card Description", details.transform);
        MenuButton("Biography Details Back", details.transform, "Back").onClick.AddListener(biographies.HideBiography);
        details.gameObject.SetActive(false);
        return details;
    }

    // A biography as the notebook holds it, with its cards; the scouts' own are always unlocked (NotebookManager.ResetBiographyProgress).
    static BiographyData Biography(BiographyData.Character character, string text, BiographyData.Temperament temperament1, BiographyData.Temperament temperament2,
        BiographyData.LoveLanguage loveLanguage, BiographyData.CoreValue coreValue1, BiographyData.CoreValue coreValue2)
    {
        return new BiographyData { character = character, biographyText = text, temperament1 = temperament1, temperament2 = temperament2,
            loveLanguage = loveLanguage, coreValue1 = coreValue1, coreValue2 = coreValue2, likes = new List<BiographyData.UnlockableSprite>(),
            dislikes = new List<BiographyData.UnlockableSprite>(), unlockedBiography = true, unlockedTemperament1 = true,
            unlockedTemperament2 = true, unlockedLoveLanguage = true, unlockedCoreValue1 = true, unlockedCoreValue2 = true };
    }

    static void TitleScreen()
    {
        var canvas = Add<Canvas>("Title Canvas").transform;
        var title = Add<TitleScreenManager>("TitleScreenManager", canvas);
        title.sceneToLoad = MainMenu;
        title.waitTillShowPrompt = 2f;
        title.pressKeyText = Label("Press Key Text", canvas);
        title.savePanel = Label("Save Notice", canvas, "This game saves automatically at checkpoints.").gameObject;
        title.savePanel.SetActive(false);
    }

    static void Menu()
    {
        var canvas = Add<Canvas>("Main Menu Canvas").transform;
        Label("Menu Title", canvas, "Main Menu");

        var continueButton = MenuButton("Continue", canvas, "Continue");
        var continueLoader = continueButton.gameObject.AddComponent<LoadScene>();
        var continueFromSave = continueButton.gameObject.AddComponent<ContinueFromSave>();
        continueFromSave.myButton = continueButton;
        continueFromSave.myImage = continueButton.GetComponent<Image>();
        continueFromSave.loader = continueLoader;
        continueFromSave.specificLevelCheck = "";
        continueButton.onClick.AddListener(continueFromSave.ContinueSave);
        continueButton.gameObject.AddComponent<CheckForCheckpointData>().myButton = continueButton;

        var newGame = MenuButton("New Game", canvas, "New Game");
        var newGameLoader = newGame.gameObject.AddComponent<LoadScene>();
        var startNewSave = newGame.gameObject.AddComponent<StartNewSave>();
        startNewSave.myButton = newGame;
        startNewSave.loader = newGameLoader;
        startNewSave.characterSetBehavior = StartNewSave.CharacterSetBehavior.Select;

        // The confirm dialog that New Game raises over an existing save.
        var modal = Add<manageModalPanel>("Modal Panel Manager", canvas);
        modal.modalPanelObject = new GameObject("Modal Panel");
        modal.modalPanelObject.transform.SetParent(modal.transform, false);
        modal.modalNotificationPanel = new GameObject("Notification Panel");
        modal.modalNotificationPanel.transform.SetParent(modal.modalPanelObject.transform, false);
        var notice = modal.modalNotificationPanel.transform;
        modal.bigNotificationTMP = Add<TMPro.TextMeshProUGUI>("Notification Title", notice);
        modal.smallNotificationTMP = Add<TMPro.TextMeshProUGUI>("Notification Text", notice);
        var option = Add<Toggle>("Reset All Progress", notice);
        modal.notificationCheckboxTMP = Add<TMPro.TextMeshProUGUI>("Option Text", option.transform);
        var confirm = MenuButton("Confirm", notice, "Confirm");
        var cancel = MenuButton("Cancel", notice, "Cancel");
        confirm.onClick.AddListener(modal.ChoiceConfirm);
        cancel.onClick.AddListener(modal.ChoiceCancel);
        Wired(modal.With("confirmOption_Btn", confirm).With("cancelOption_Btn", cancel).With("option_ChkBx", option));
        modal.modalPanelObject.SetActive(false);

        var selectPanel = new GameObject("Character Select");
        selectPanel.transform.SetParent(canvas, false);
        var sophia = MenuButton("Sophia", selectPanel.transform, "Sophia");
        var liam = MenuButton("Liam", selectPanel.transform, "Liam");
        startNewSave.characterSelectPanel = selectPanel;
        startNewSave.defaultCharacterSelectSelectable = sophia;
        sophia.onClick.AddListener(startNewSave.SelectSophia);
        liam.onClick.AddListener(startNewSave.SelectLiam);
        selectPanel.SetActive(false);
        newGame.onClick.AddListener(startNewSave.StartNewGame);
    }

    static void LevelScene()
    {
        // The refugees' manager: the waypoint it puts where a refugee is sent, on the nav mesh found within 2 m of the spot.
        var refugees = Add<RefugeeManager>("RefugeeManager");
        refugees.navMeshSampleDistance = 2f;
        refugees.waypointPrefab = Add<RefugeeWaypoint>("Refugee Waypoint", Prefabs(refugees.transform)).gameObject;
        // The trails' breadcrumbs fade with the scent prints.
        Add<TrailManager>("TrailManager").breadcrumbLifetime = 10f;
        Add<NoiseManager>("NoiseManager");
        Add<PatrolManager>("PatrolManager");

        // The camp's ground: the first of the footstep table's surfaces.
        var ground = Add<BoxCollider>("Ground");
        ground.tag = "TypeA";
        ground.size = new Vector3(200f, 1f, 200f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);

        var camera = Add<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 3f, -6f);
        // The live virtual camera, when there is one, is the view; when none is, the fixed cameras ease it.
        camera.gameObject.AddComponent<Cinemachine.CinemachineBrain>();
        // Eases the main camera onto the fixed camera of the zone the scout walks into.
        var fixedCameras = Add<FixedCameraManager>("FixedCameraManager");
        fixedCameras.activeCamera = camera;
        fixedCameras.cameraSwitchSpeed = 2f;

        Add<StartLevelOnStart>("Level Start");

        // The first checkpoint, a few steps ahead of the start.
        var checkpoint = Add<BoxCollider>("Checkpoint");
        checkpoint.isTrigger = true;
        checkpoint.size = new Vector3(4f, 2f, 1f);
        checkpoint.transform.position = new Vector3(0f, 1f, 3f);
        checkpoint.gameObject.AddComponent<TriggerCheckpoint>();
        checkpoint.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        // The camp's lookout: walking on past the checkpoint starts the level's story at its chapter; its narrated lines show as subtitles.
        var talk = Add<BoxCollider>("Lookout Dialog");
        talk.isTrigger = true;
        talk.size = new Vector3(4f, 2f, 1f);
        talk.transform.position = new Vector3(0f, 1f, 6f);
        talk.gameObject.AddComponent<DialogTrigger>().With("inkChapter", "Lookout").removeOnTrigger = true;
        var subtitles = Add<SubtitleManager>("SubtitleManager", Add<Canvas>("Subtitles").transform);
        subtitles.subtitleBackground = Add<Image>("Subtitle Background", subtitles.transform);
        subtitles.subtitleBackground.gameObject.SetActive(false);
        subtitles.subtitleText = Label("Subtitle", subtitles.transform);

        // The path of the lookout's objective (101): its markers at the old mill and the far ridge. Passing the mill advances it
        // to the ridge and reveals the mill's area on the notebook's map; at the ridge the scout's own line completes it.
        foreach (var (stage, place, z) in new[] { (0, "Old Mill", 12f), (1, "Far Ridge", 20f) })
            Add<ObjectiveMarker>(place + " Marker").With("objectiveID", 101).With("objectiveStage", stage).transform.position = new Vector3(0f, 1f, z);
        var mill = Zone("Old Mill Path", 12f);
        var advance = mill.gameObject.AddComponent<AdvanceObjectiveStage>();
        advance.objectiveId = 101;
        var reveal = mill.gameObject.AddComponent<RevealMapAreaActivatable>();
        reveal.mapFogIDToReveal = 2;
        mill.myActivatables.AddRange(new Activatable[] { advance, reveal });
        var ridge = Zone("Ridge", 20f);
        ridge.myActivatables.Add(ridge.gameObject.AddComponent<DisplayDialog>().With("inkChapter", "Ridge"));

        // A cheese a few steps behind the start, to the left: the scout walking through its scent learns it.
        var cheese = Add<SphereCollider>("Cheese");
        cheese.isTrigger = true;
        cheese.radius = 0.5f;
        cheese.transform.position = new Vector3(-4f, 0.3f, -4f);
        cheese.gameObject.AddComponent<ScentEmitter>().myScentType = ScentManager.ScentObjectType.Cheese;

        // A patch of tall grass off the path, to the right of the start: a scout in it hides from the AIs.
        var grass = Add<BoxCollider>("Tall Grass");
        grass.isTrigger = true;
        grass.tag = "HidingArea";
        grass.size = new Vector3(2f, 1f, 2f);
        grass.transform.position = new Vector3(4f, 0.5f, 0f);
        grass.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        // Both scouts, each as the playable character and as the refugee who follows when the other one is chosen.
        var selector = Add<CharacterSelector>("Character Selector");
        selector.sophiaPlayer = Player("Sophia", PlayerManager.Character.Sophia, new Vector3(0f, 0.05f, 0f));
        selector.liamPlayer = Player("Liam", PlayerManager.Character.Liam, new Vector3(1.5f, 0.05f, 0f));
        selector.sophiaRefugee = Refugee("Sophia Refugee", new Vector3(0f, 0.05f, -1.5f));
        selector.liamRefugee = Refugee("Liam Refugee", new Vector3(1.5f, 0.05f, -1.5f));
        selector.spouseScents = new GameObject("Spouse Scents");

        var hud = Add<Canvas>("HUD").transform;
        Label("Level Name", hud, "Hilltop Camp");
        // The controls hint: the keys of the scout's first moves, named for the control scheme in use as the level starts.
        foreach (var action in new[] { "Jump", "Interact" })
        {
            var hint = Add<DynamicButtonPromptLabel>(action + " Hint", hud);
            hint.label = hint.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            hint.prefix = action + ": ";
            hint.buttonName = action;
        }
    }

    // A zone across the camp's path, that far along it: the scout walking in runs its activatables once, which the checkpoints keep.
    static PhysicsEventActivator Zone(string name, float z)
    {
        var zone = Add<BoxCollider>(name);
        zone.isTrigger = true;
        zone.size = new Vector3(4f, 2f, 1f);
        zone.transform.position = new Vector3(0f, 1f, z);
        zone.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        var activator = zone.gameObject.AddComponent<PhysicsEventActivator>();
        activator.numActivates = 1;
        var saveable = zone.gameObject.AddComponent<ActivatorSaveable>();
        saveable.uniqueId = Level + "_" + name;
        saveable.myActivator = activator;
        return activator;
    }

    static PlayerMovement_Base Player(string name, PlayerManager.Character character, Vector3 position, Transform parent = null)
    {
        var player = new GameObject(name);
        if (parent != null) player.transform.SetParent(parent, false);
        player.tag = "Player";
        player.transform.position = position;
        player.AddComponent<Rigidbody>();
        Feet(player.AddComponent<CapsuleCollider>());
        player.AddComponent<Animator>();
        player.AddComponent<UnityEngine.Animations.ParentConstraint>();
        var animation = player.AddComponent<PlayerAnimation_Scout>();
        var movement = player.AddComponent<PlayerMovement_Scout>();
        movement.myCharacter = character;
        movement.myPlayerAnimation = animation;
        movement.myAudio = player.AddComponent<PlayerScoutAudio>();
        var saveable = player.AddComponent<PlayerMoveScoutSaveable>();
        saveable.uniqueId = Level + "_" + name;
        saveable.thePlayer = movement;
        saveable.thePlayerAnimation = animation;
        animation.myPlayerMovement = movement;
        animation.myRigidBody = player.GetComponent<Rigidbody>();
        animation.myAudio = movement.myAudio;
        movement.myCoatObject = Add<SkinnedMeshRenderer>("Coat", player.transform);
        movement.myCoatObject.sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Shoelaces" }, new Material(Shader.Find("Standard")) { name = "Coat" } };
        movement.mySatchelObject = Add<SkinnedMeshRenderer>("Satchel", player.transform);
        movement.mySatchelObject.sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Satchel" } };
        movement.mySilverHat = Child("Silver Hat", player.transform, false);
        movement.myGoldHat = Child("Gold Hat", player.transform, false);
        // Ledges and walls are the level's own geometry (Default layer), felt for at the scout's size: the ledge ahead to climb
        // down to, the room for her body above the ledge she hangs from, and the wall ahead at mid-body to scramble up.
        movement.hangCheckMask = movement.hangClimbCheckMask = movement.scrambleCheckMask = LayerMask.GetMask("Default");
        movement.hangClimbCheckRadius = 0.15f;
        movement.hangClimbCheckVerticalDistance = 0.3f;
        movement.hangClimbCheckLocalOriginOffset = new Vector3(0f, 0.2f, 0.35f);
        movement.scrambleCheckHeight = 0.3f;
        movement.minScrambleVelocity = 3f;
        movement.maxScrambleVelocity = 4.5f;
        player.GetComponent<Animator>().runtimeAnimatorController = ScoutAnimations();
        Abilities(movement);
        // The detector: a trigger a few steps wide that tells the icon manager which interactables are near, a body of its own
        // like the smell range.
        var detector = Add<SphereCollider>("Interaction Detector", player.transform);
        detector.isTrigger = true;
        detector.radius = 2f;
        detector.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        detector.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        detector.gameObject.AddComponent<DetectInteractions>().myPlayerMovement = movement;
        return movement;
    }

    static GameObject Child(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    // The scout's animator controller: standing and walking (each step's clip events leave the footprints), and the ladder's
    // mount, climb and dismount, whose events hand the scout on from rung to rung.
    static RuntimeAnimatorController ScoutAnimations()
    {
        var controller = new RuntimeAnimatorController();
        controller.AddParameter("Forward", AnimatorControllerParameterType.Float);
        controller.AddState("Normal");
        var walk = new AnimationClip("Walk", 0.5f);
        walk.AddEvent(new AnimationEvent { time = 0.1f, functionName = "RightFootBreadcrumb" });
        walk.AddEvent(new AnimationEvent { time = 0.35f, functionName = "LeftFootBreadcrumb" });
        controller.AddState("Walk", walk);
        controller.AddFloatTransition("Normal", "Walk", "Forward", 0.1f, true, 0.1f);
        controller.AddFloatTransition("Walk", "Normal", "Forward", 0.1f, false, 0.1f);
        var mount = new AnimationClip("Mount", 0.4f);
        mount.AddEvent(new AnimationEvent { time = 0.35f, functionName = "BeginClimbingLadder" });
        controller.AddState("Bottom_Mount_Manual", mount);
        controller.AddState("Ladder_Idle_Manual");
        foreach (var step in new[] { 1, -1 })
        {
            var climb = new AnimationClip(step > 0 ? "Climb Up" : "Climb Down", 0.4f);
            climb.AddEvent(new AnimationEvent { time = 0.05f, functionName = "AlignLadderRung" });
            climb.AddEvent(new AnimationEvent { time = 0.3f, functionName = "IncrementLadderRung", intParameter = step });
            controller.AddState(step > 0 ? "Climb_Up_Ladder_Manual" : "Climb_Down_Ladder_Manual", climb);
        }
        var dismount = new AnimationClip("Dismount", 0.4f);
        dismount.AddEvent(new AnimationEvent { time = 0.35f, functionName = "DismountingLadderAnimationEnded" });
        controller.AddState("Top_Dismount_Manual", dismount);
        // The ledge: climbing down to it ends in the hang, and climbing up from the hang starts and ends with its events.
        var climbDown = new AnimationClip("Ledge Climb Down", 0.6f);
        climbDown.AddEvent(new AnimationEvent { time = 0.55f, functionName = "ClimbDownAnimationExit" });
        controller.AddState("Ledge Climb Down", climbDown);
        controller.AddState("Hang Loop Blend Tree");
        var climbUp = new AnimationClip("Hang Ledge Climb Up", 0.6f);
        climbUp.AddEvent(new AnimationEvent { time = 0.05f, functionName = "ClimbUpAnimationStarted" });
        climbUp.AddEvent(new AnimationEvent { time = 0.55f, functionName = "ClimbUpAnimationExit" });
        controller.AddState("Hang Ledge Climb Up", climbUp);
        controller.AddTransition("Hang Ledge Climb Up", "Normal");
        // The zipline: OnZipline mounts (the clip's event takes hold of the line), rides, and dismounts when it ends.
        controller.AddParameter("OnZipline", AnimatorControllerParameterType.Bool);
        var zipMount = new AnimationClip("Zip Line Mount", 1f);
        zipMount.AddEvent(new AnimationEvent { time = 0.85f, functionName = "StartZipline" });
        controller.AddState("Mouse_Zip_Line_Mount", zipMount);
        controller.AddState("Mouse_Zip_Line_Loop");
        var zipDismount = new AnimationClip("Zip Line Dismount", 1f);
        zipDismount.AddEvent(new AnimationEvent { time = 0.9f, functionName = "MobilityActionComplete" });
        controller.AddState("Mouse_Zip_Line_Dismount", zipDismount);
        controller.AddTransition("Normal", "Mouse_Zip_Line_Mount", "OnZipline");
        controller.AddTransition("Mouse_Zip_Line_Mount", "Mouse_Zip_Line_Loop");
        controller.AddTransition("Mouse_Zip_Line_Loop", "Mouse_Zip_Line_Dismount", "OnZipline", false);
        controller.AddTransition("Mouse_Zip_Line_Dismount", "Normal");
        return controller;
    }

    // The scout's abilities and senses as its prefab holds them, each answering the action that its keyName names; the
    // names the first commit's KeybindsManager never registers (Spyglass, Lantern, Whistle...) stay as the game's code has them.
    static void Abilities(PlayerMovement_Scout movement)
    {
        var player = movement.gameObject;
        var body = player.transform;
        var animator = player.GetComponent<Animator>();
        var audio = (PlayerScoutAudio)movement.myAudio;
        var prefabs = Prefabs(body);

        var slingshot = player.AddComponent<Slingshot>();
        slingshot.keyName = "Slingshot";
        slingshot.activationType = PlayerAbility.AbilityActivationType.OnPressAndRelease;
        slingshot.myPlayerMovement = movement;
        slingshot.scoutAudio = audio;
        slingshot.myAnimator = Add<Animator>("Slingshot Model", body);
        var draw = new RuntimeAnimatorController();
        draw.AddState(Slingshot.a_slingshotIdle);
        draw.AddState(Slingshot.a_slingshotDraw, new AnimationClip("Draw", 0.3f));
        draw.AddState(Slingshot.a_slingshotAim);
        draw.AddState(Slingshot.a_slingshotFire, new AnimationClip("Fire", 0.3f));
        draw.AddTransition(Slingshot.a_slingshotDraw, Slingshot.a_slingshotAim);
        draw.AddTransition(Slingshot.a_slingshotFire, Slingshot.a_slingshotIdle);
        slingshot.myAnimator.runtimeAnimatorController = draw;
        // The aim view: a virtual camera at the scout's shoulder, facing its way, over the level's cameras; look input turns it.
        var aim = Child("Slingshot Camera", body, false).AddComponent<Cinemachine.CinemachineVirtualCamera>();
        aim.Priority = 20;
        aim.transform.localPosition = new Vector3(0.2f, 0.5f, -0.2f);
        aim.gameObject.AddComponent<Cinemachine.CinemachinePOV>();
        aim.gameObject.AddComponent<CInputToCMachinePOVInput>();
        slingshot.myVirtualCameraGameObject = aim.gameObject;
        slingshot.bronzeSlingshot = Child("Bronze Slingshot", body, false);
        slingshot.silverSlingshot = Child("Silver Slingshot", body, false);
        slingshot.goldSlingshot = Child("Gold Slingshot", body, false);
        slingshot.ammoObjectPrefab = Add<ThrownObject>("Slingshot Note", prefabs);
        slingshot.ammoObjectPrefab.myRigidbody = slingshot.ammoObjectPrefab.gameObject.AddComponent<Rigidbody>();
        slingshot.ammoObjectPrefab.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
        // A note leaves ahead of the aim view, clear of the scout's own nose.
        slingshot.startOffset = new Vector3(0f, 0f, 0.6f);

        var wayglass = player.AddComponent<Wayglass>();
        wayglass.keyName = "Spyglass";
        wayglass.myPlayerMovement = movement;
        wayglass.mySlingshot = slingshot;
        wayglass.myVirtualCameraGameObject = Child("Wayglass Camera", body, false);
        slingshot.myWayglass = wayglass;

        var interact = player.AddComponent<Interact>();
        interact.keyName = "Interact";
        interact.activationType = PlayerAbility.AbilityActivationType.OnPressAndRelease;
        interact.myPlayerMovement = movement;
        interact.myAnimator = animator;
        interact.mySlingshot = slingshot;

        // The nose takes the scents that drift onto it; the smell range is the sphere the scents show within, a body of its own
        // so that what it overlaps is not told to the scout's scripts.
        var smell = player.AddComponent<Smell>();
        smell.keyName = "ActiveScent";
        smell.activationType = PlayerAbility.AbilityActivationType.OnPressAndRelease;
        smell.myPlayerMovement = movement;
        smell.mySlingshot = slingshot;
        smell.scentStrengthPerDetection = 1f;
        smell.scentStrengthMaximum = 5f;
        smell.scentStrengthDecay = 0.05f;
        smell.sortInterval = 0.5f;
        smell.maxScentIndicators = 5;
        smell.minStrengthToShowIndicators = 1f;
        smell.indicatorFadeTime = 2f;
        smell.smellRange = Add<SphereCollider>("Smell Range", body);
        smell.smellRange.isTrigger = true;
        smell.smellRange.radius = 10f;
        smell.smellRange.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        smell.smellRange.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        // The scent prints within the range, which active smell shows as particles.
        var printVisualizer = smell.mySmellPrintVisualizer = smell.smellRange.gameObject.AddComponent<SmellPrintVisualizer>();
        printVisualizer.myParticleSystem = Add<ParticleSystem>("Smell Print Particles", smell.smellRange.transform);
        smell.smellRange.gameObject.AddComponent<SmellRange>().myMarkerVis = printVisualizer;
        smell.scentIndicatorPrefab = Add<ScentIndicator>("Scent Indicator", prefabs);
        smell.scentIndicatorPrefab.indicatorBar = Child("Indicator Bar", smell.scentIndicatorPrefab.transform, false);
        smell.scentIndicatorIconPrefab = Add<Image>("Scent Indicator Icon", prefabs);
        smell.scentIndicatorIconParent = Child("Scent Indicator Icons", body).transform;
        var nose = Add<ScentDetection>("Nose", body);
        nose.myNose = smell;
        nose.transform.localPosition = new Vector3(0f, 0.45f, 0.15f);
        nose.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
        nose.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        // Each step leaves a scent print; the footprint marker is the rats' print.
        var trail = player.AddComponent<TrailMaker>();
        trail.myTrailType = TrailType.Player;
        trail.thePlayerMov = movement;
        trail.groundlayers = LayerMask.GetMask("Default");
        trail.scentPrintPrefab = Print<ScentPrint>("Scent Print", prefabs, "Smellprints").gameObject;
        trail.scentPrintPrefab.GetComponent<ScentPrint>().printLifetime = 10f;
        trail.footstepMarkerPrefab = Print<FootstepMarker>("Footprint", prefabs, "Footprints").gameObject;
        trail.footstepMarkerPrefab.GetComponent<FootstepMarker>().markerLifetime = 10f;

        var scent = Add<ScentObject>("Scent", body);
        scent.myType = scent.myCurrentType = ScentManager.ScentObjectType.Player_Character;
        scent.baseNote = Add<ScentPoolCaller>("Base Note", scent.transform);
        scent.middleNote = Add<ScentPoolCaller>("Middle Note", scent.transform);
        scent.highNote = Add<ScentPoolCaller>("High Note", scent.transform);
        scent.freshnessNote = Add<ScentPoolCaller>("Freshness Note", scent.transform);
        // The particles that give the scout away to the AIs' noses, on their smell layer; hiding stops them.
        scent.myAIDetectPS = Add<ParticleSystem>("AI Detection", scent.transform);
        scent.myAIDetectPS.gameObject.layer = LayerMask.NameToLayer("Smell_AI_Emit");
        movement.myScentObject = scent;

        var lantern = player.AddComponent<ToggleLantern>();
        lantern.keyName = "Lantern";
        lantern.characterAnimator = animator;
        lantern.lantern = Child("Lantern", body, false);
        lantern.handHolder = Child("Hand", body).transform;
        lantern.tailHolder = Child("Tail", body).transform;
        lantern.startValue = true;

        var distraction = player.AddComponent<ThrowDistraction>();
        distraction.keyName = "DistractRat";
        distraction.activationType = PlayerAbility.AbilityActivationType.OnPressAndRelease;
        distraction.mySlingshot = slingshot;
        distraction.startOffset = new Vector3(0f, 0.5f, 0.3f);
        distraction.throwForce = 300f;
        var pebble = Add<ThrownObject>("Distraction", prefabs);
        pebble.myRigidbody = pebble.gameObject.AddComponent<Rigidbody>();
        pebble.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
        pebble.makeNoise = true;
        pebble.resetsPlayer = false;
        distraction.thrownObjectPrefab = pebble.gameObject;

        // The party: the scout as the AIs' target (they look for its head, which hiding covers), the waypoints it places,
        // the refugees it calls to follow or to join.
        var head = Add<SphereCollider>("Head", body);
        head.isTrigger = true;
        head.radius = 0.2f;
        head.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        movement.myHeadPoint = head.transform;
        var target = player.AddComponent<AITarget>();
        target.myType = AITargetManager.AITargetType.Player;
        target.myCollider = player.GetComponent<Collider>();
        target.raycastTarget = head.gameObject;
        target.hideScript = player.AddComponent<HidingArea>();
        var waypoint = player.AddComponent<PlaceRefugeeAITarget>();
        waypoint.keyName = "PlaceRefugeeWaypoint";
        waypoint.activationType = PlayerAbility.AbilityActivationType.OnPressAndRelease;
        waypoint.myTargetType = AITargetManager.AITargetType.TravelTo;
        waypoint.myLongTargetType = AITargetManager.AITargetType.WaitAt;
        waypoint.maxSnapDistance = 2f;
        waypoint.myWayglass = wayglass;
        waypoint.myAnimator = animator;
        waypoint.myPlayerAnimationScript = movement.myPlayerAnimation;
        waypoint.With("scoutAudio", audio);
        var follow = player.AddComponent<FollowCommand>();
        follow.keyName = "Whistle";
        follow.myTarget = target;
        follow.following = true;
        player.AddComponent<Group>().keyName = "Group";
    }

    // A print prefab as the rats' vision takes it: tagged "Marker", on its layer, a small trigger.
    static T Print<T>(string name, Transform parent, string layer) where T : Component
    {
        var print = Add<SphereCollider>(name, parent);
        print.isTrigger = true;
        print.radius = 0.1f;
        print.tag = "Marker";
        print.gameObject.layer = LayerMask.NameToLayer(layer);
        return print.gameObject.AddComponent<T>();
    }

    // A scout's body: a mouse-sized capsule standing on the object's origin.
    static void Feet(CapsuleCollider body)
    {
        body.radius = 0.15f;
        body.height = 0.6f;
        body.center = new Vector3(0f, 0.3f, 0f);
    }

    // The scout who is not chosen: a mouse refugee that joins the player's party when the level brings it out.
    static Refugee_AI Refugee(string name, Vector3 position)
    {
        var refugee = new GameObject(name);
        refugee.tag = "Refugee";
        refugee.transform.position = position;
        refugee.SetActive(false);
        refugee.AddComponent<Rigidbody>().isKinematic = true;
        Feet(refugee.AddComponent<CapsuleCollider>());
        var agent = refugee.AddComponent<UnityEngine.AI.NavMeshAgent>();
        refugee.AddComponent<Animator>();
        var ai = refugee.AddComponent<Refugee_AI>();
        ai.myNavMeshAgent = agent;
        ai.myNavMeshObstacle = refugee.AddComponent<UnityEngine.AI.NavMeshObstacle>();
        ai.myNavMeshObstacle.enabled = false;
        ai.aIRace = AIEnum.AIRace.Mouse;
        ai.targetReachedDistance = 1f;
        ai.AIName = name;
        ai.myRigidbody = refugee.GetComponent<Rigidbody>();
        ai.myCollider = refugee.GetComponent<CapsuleCollider>();
        // Eyes (within the head, so the body hides nothing around), the layers they see through, and a vision trigger (off the
        // raycast layers) through which the refugee sees a rat and hides.
        ai.eyes = Child("Eyes", refugee.transform).transform;
        ai.eyes.localPosition = new Vector3(0f, 0.45f, 0.1f);
        ai.visibleLayers = ~LayerMask.GetMask("Ignore Raycast");
        var vision = Add<SphereCollider>("Vision", refugee.transform);
        vision.isTrigger = true;
        vision.radius = 5f;
        vision.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        ai.myAIVision = vision.gameObject.AddComponent<AIVision>();
        ai.myAIVision.myAI = ai;
        ai.myAIVision.myVisionColliders = new List<Collider> { vision };
        // A mouse's animation script on the refugee's animator, as the AI's own.
        var animation = refugee.AddComponent<NPCMouseAnimation>();
        animation.myAI = ai;
        animation.myAnimator = refugee.GetComponent<Animator>();
        animation.myAnimator.runtimeAnimatorController = RefugeeAnimations();
        ai.myAnimationScript = animation;
        refugee.AddComponent<AITarget>().myType = AITargetManager.AITargetType.Refugee;
        var join = refugee.AddComponent<GroupActivatable>();
        join.refugees = new List<Refugee_AI> { ai };
        join.setGroupState = true;
        var onStart = refugee.AddComponent<MonoBehaviourEventActivator>();
        onStart.activateEvent = MonoBehaviourEventActivator.ActivateEvent.OnStart;
        onStart.myActivatables = new List<Activatable> { join };
        return ai;
    }

    // A mouse refugee's animator controller: the parameters that Refugee_AI and its NPCMouseAnimation set, the states they cross-fade
    // to, and the moves the AI's coroutines set off and wait for, each back to walking at its clip's end: a trigger's jump, climb
    // (ClimbHeight picks onto a crate, a medium or a high scramble) or squeeze, and the squeeze hole's Enter (whose event sends the
    // refugee through) and Exit. Gathering takes an item at each loop of its clip until the Gathering bool is cleared.
    static RuntimeAnimatorController RefugeeAnimations()
    {
        var controller = new RuntimeAnimatorController();
        foreach (var f in new[] { "Forward", "Turn", "CycleOffset", "ClimbHeight" }) controller.AddParameter(f, AnimatorControllerParameterType.Float);
        foreach (var b in new[] { "OnGround", "Crouch", "MobilityMode", "Stunned", "Talking", "OnBalance", "Gathering", "InSqueezehole", "Sidling", "OnZipline" })
            controller.AddParameter(b, AnimatorControllerParameterType.Bool);
        foreach (var t in new[] { "RefugeeJump", "ClimbUp", "ClimbDown", "SqueezeThrough" }) controller.AddParameter(t, AnimatorControllerParameterType.Trigger);
        foreach (var state in new[] { "Movement.Normal", "Movement.Sneak", "Conversation.Listen", "Conversation_Sitting.Listen", "Balance Beam Blend Tree", "Sidle" })
            controller.AddState(state);
        foreach (var move in new[] { "Get_Hit", "Wave Once", "Interact", "Refugee Jump", "Climb_On_Crate", "Mouse_Scramble_Medium", "Mouse_Scramble_High",
            "Climb_Down", "SqueezeThrough", "Exit" })
        {
            controller.AddState(move, new AnimationClip(move, 1f));
            controller.AddTransition(move, "Movement.Normal");
        }
        controller.AddState("Climb", new AnimationClip("Climb", 0.1f));
        controller.AddTransition(null, "Climb", "ClimbUp");
        controller.AddFloatTransition("Climb", "Mouse_Scramble_High", "ClimbHeight", 3f, true);
        controller.AddFloatTransition("Climb", "Mouse_Scramble_Medium", "ClimbHeight", 1.5f, true);
        controller.AddTransition("Climb", "Climb_On_Crate");
        foreach (var (trigger, move) in new[] { ("RefugeeJump", "Refugee Jump"), ("ClimbDown", "Climb_Down"), ("SqueezeThrough", "SqueezeThrough") })
            controller.AddTransition(null, move, trigger);
        var enter = new AnimationClip("Enter", 1f);
        enter.AddEvent(new AnimationEvent { time = 0.5f, functionName = "SqueezeholeTeleport" });
        controller.AddState("Enter", enter);
        controller.AddTransition(null, "Enter", "InSqueezehole");
        controller.AddTransition("Enter", "Exit", "InSqueezehole", false);
        var gather = new AnimationClip("Gather", 1f);
        gather.AddEvent(new AnimationEvent { time = 0.8f, functionName = "AnimatorObtainResource" });
        controller.AddState("Gather", gather);
        controller.AddTransition("Gather", "Movement.Normal", "Gathering", false);
        return controller;
    }
}
