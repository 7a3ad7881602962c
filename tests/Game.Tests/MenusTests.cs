using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenusTests : GameTest
    {
        // The player's log: a job that throws inside the frame loop shows here.
        readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Console.SetOut is process-wide, so this writer takes all console output from the time
        /// the test is built.
        /// </summary>
        public MenusTests() { System.Console.SetOut(log); }

        /// <summary>
        /// One frame pressed, then three frames for the menus to act on the key.
        /// </summary>
        static void Tap(string action)
        {
            InputFeed.Press(action);
            EngineLoop.RunFrames(1);
            InputFeed.Release(action);
            EngineLoop.RunFrames(3);
        }

        // J12: the pause key pauses (time stops, cursor shows, the root panel comes up); a menu button opens a sub-panel,
        // Backtrace returns to the root, and the pause key unpauses and hides the menu.
        [Fact]
        public void PauseKeyShowsTheMenuPanelsAndUnpauses()
        {
            LoadManagers();
            var pause = PauseManager.instance;
            // The cast requires the root manager to be a BreadcrumbPanelManager; panel 0 is the
            // root and panel 1 is Settings.
            var breadcrumbs = (BreadcrumbPanelManager)pause.rootPanelManager;
            Panel main = breadcrumbs.panels[0], options = breadcrumbs.panels[1];

            Tap("TogglePause");
            Assert.True(pause.IsPaused());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Cursor.visible);
            Assert.True(pause.baseMenu.activeSelf && main.amShowing && !options.amShowing);

            Assert.True(UIScreen.Click("Settings"));
            Assert.True(options.amShowing && !main.amShowing);
            // Off the root panel the pause key does not unpause; Backtrace returns to the root
            // first, and there it does.
            Tap("TogglePause");
            Assert.True(pause.IsPaused());
            breadcrumbs.Backtrace();
            Assert.True(main.amShowing && !options.amShowing);

            Tap("TogglePause");
            Assert.False(pause.IsPaused());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Cursor.visible);
        }

        // J13: walking the scout toward an interactable brings it into the scout's detector range, and the icon manager puts up a
        // world-space interact icon over it; on the way the scout steps into a mobility spot, whose icon shows until it walks
        // off again; HideUIElements hides interact icons, ShowUIElements brings them back.
        [Fact]
        public void WalkingNearShowsTheIconsThatHideAndShowUIElementsToggle()
        {
            LevelScout();
            var crate = new GameObject("Crate") { tag = "Interactable", layer = 22 };
            crate.transform.position = new Vector3(0f, 0.5f, -3.2f);
            crate.AddComponent<BoxCollider>().isTrigger = true;
            crate.AddComponent<Interactable>();
            var spot = new GameObject("Log") { tag = "MobilitySpot" };
            // The spot sits nearer than the crate along the walk, so it is crossed first.
            spot.transform.position = new Vector3(0f, 0.5f, -1.5f);
            spot.AddComponent<BoxCollider>().isTrigger = true;
            var vault = spot.AddComponent<MobilitySpotStageInfo>();
            vault.myType = MobilitySpotStageInfo.MobilitySpotStageType.Vault;
            spot.AddComponent<MobilitySpot>().stageInfo_Normal.Add(vault);
            var mobilityIcon = WorldspaceIconManager.instance.myMobilityActionIcon;
            var icons = WorldspaceIconManager.instance.myWorldSpaceIconParent;
            EngineLoop.RunFrames(3);
            Assert.Null(icons.GetComponentInChildren<WSI_WorldspaceInteractIcon>());

            InputFeed.PressControl("<Keyboard>/s");
            EngineLoop.RunSeconds(1f);
            InputFeed.ReleaseControl("<Keyboard>/s");
            EngineLoop.RunFrames(2);
            var icon = icons.GetComponentInChildren<WSI_WorldspaceInteractIcon>();
            Assert.NotNull(icon);
            Assert.True(icon.showing);
            // The icon sits one unit above the crate's position.
            Assert.Equal(crate.transform.position + Vector3.up, icon.transform.position);
            Assert.True(mobilityIcon.gameObject.activeSelf && mobilityIcon.showing);
            var hide = new GameObject("Hide HUD").AddComponent<HideUIElements>();
            hide.uIToHide = new[] { UIManager.UIType.InteractIcons };
            // hideUI ties this ShowUIElements to the hider whose hide it undoes.
            var show = new GameObject("Show HUD").AddComponent<ShowUIElements>().With("hideUI", hide);
            hide.Activate();
            EngineLoop.RunFrames(2);
            Assert.False(icon.showing);
            show.Activate();
            EngineLoop.RunFrames(2);
            Assert.True(icon.showing);

            // Walking back off the spot hides the mobility icon.
            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(1f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            Assert.False(mobilityIcon.showing);
            // A job that throws in the frame loop fails nothing directly; only the log shows it.
            Assert.DoesNotContain("Exception: ", log.ToString());
        }
    
        // J12 rules: SetPauseStatus pauses without the menu and hides the HUD icons and player controls (off the menu
        // the pause key leaves it paused; SetPauseStatus unpauses); a pause blocker stops the pause key; in an unpausable scene the key does nothing; loading the main menu unpauses
        // and hides the return-to-main-menu button.
        [Fact]
        public void PauseFollowsActivatablesBlockersAndScenes()
        {
            LoadManagers();
            var pause = PauseManager.instance;
            var baseMenu = pause.baseMenu;
            var returnButton = pause.returnToMainMenuButton;
            var setPause = new GameObject("Pause Cutscene").AddComponent<SetPauseStatus>();
            // SetActive pauses and SetInactive unpauses.
            setPause.myType = SetObjectActiveStatus.Type.SetActive;

            setPause.Activate();
            EngineLoop.RunFrames(2);
            Assert.True(pause.IsPaused());
            Assert.False(baseMenu.activeSelf);
            Assert.False(UIManager.instance.IsUITypeShowing(UIManager.UIType.InteractIcons));
            Assert.False(ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Tap("TogglePause"); // off the menu's root panel the key does not unpause; the activatable does
            Assert.True(pause.IsPaused());
            setPause.myType = SetObjectActiveStatus.Type.SetInactive;
            setPause.Activate();
            EngineLoop.RunFrames(2);
            Assert.False(pause.IsPaused());
            Assert.True(UIManager.instance.IsUITypeShowing(UIManager.UIType.InteractIcons));
            Assert.True(ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));

            // The blocker object is the key: unblocking must pass the same object.
            pause.BlockPause(setPause);
            Tap("TogglePause");
            Assert.False(pause.IsPaused());
            pause.UnblockPause(setPause);

            SceneManager.LoadScene(Scenes.Title);
            EngineLoop.RunFrames(2);
            Tap("TogglePause");
            Assert.False(pause.IsPaused());
            // The Title scene leaves the return button as it was; only loading the main menu hides
            // it.
            Assert.True(returnButton.activeSelf);

            SceneManager.LoadScene(Scenes.MainMenu);
            EngineLoop.RunFrames(2);
            Tap("TogglePause");
            Assert.True(pause.IsPaused() && baseMenu.activeSelf);
            // Loading the main menu while paused unpauses.
            SceneManager.LoadScene(Scenes.MainMenu);
            EngineLoop.RunFrames(3);
            Assert.False(pause.IsPaused());
            Assert.True(returnButton != null && !returnButton.activeSelf);
        }

        // J12, a panel shown with a SwitchPlayerButton on it: the button's label is already active when the panel's OnEnable
        // reads it, and names the scout played.
        [Fact]
        public void ShownSwitchPlayerButtonNamesTheScout()
        {
            LevelScout();
            var panel = new GameObject("Debug Panel").AddComponent<Panel>();
            // The panel is inactive while built, so its OnEnable runs only at Show, when the
            // button and label exist.
            panel.gameObject.SetActive(false);
            var button = new GameObject("Switch Player").AddComponent<Button>();
            button.transform.SetParent(panel.transform, false);
            var label = new GameObject("Switch Player Text").AddComponent<Text>();
            label.transform.SetParent(button.transform, false);
            label.text = "Switch";
            panel.gameObject.AddComponent<SwitchPlayerButton>().myButton = button;

            panel.Show();
            // The label is "Playing As: " followed by the scout's name.
            Assert.Equal("Playing As: Sophia", label.text);
            Assert.DoesNotContain("Exception: ", log.ToString());
        }
    
        // J13 rules: a dynamic prompt names the bound key of its action and hides again; an icon type hidden by two
        // HideUIElements stays hidden until both have shown it again.
        [Fact]
        public void PromptsNameTheKeyAndHiddenIconsWaitForEveryHider()
        {
            LoadManagers();
            var hud = new GameObject("Prompt");
            var display = hud.AddComponent<DynamicPromptDisplay>();
            display.displayRoot = new GameObject("Prompt Root");
            display.promptText = display.displayRoot.AddComponent<TMPro.TextMeshProUGUI>();
            var show = hud.AddComponent<DynamicPrompt_Show>();
            show.myDPD = display;
            (show.prefix, show.buttonName, show.suffix) = ("Press ", "Interact", " to open");
            var hidePrompt = hud.AddComponent<DynamicPrompt_Hide>();
            hidePrompt.myDPD = display;
            // One frame lets the display hide its root on start.
            EngineLoop.RunFrames(1);
            Assert.False(display.displayRoot.activeSelf);
            show.Activate();
            Assert.True(display.displayRoot.activeSelf);
            // The text is prefix + bound key + suffix; Interact is bound to E here.
            Assert.Equal("Press E to open", display.promptText.text);
            hidePrompt.Activate();
            Assert.False(display.displayRoot.activeSelf);

            var cutscene = new GameObject("Cutscene").AddComponent<HideUIElements>();
            var dialog = new GameObject("Dialog").AddComponent<HideUIElements>();
            cutscene.uIToHide = dialog.uIToHide = new[] { UIManager.UIType.InteractIcons };
            cutscene.Activate();
            dialog.Activate();
            // Hiders are counted: while the dialog still hides the icons, the cutscene's ShowUI
            // leaves them hidden.
            cutscene.ShowUI();
            Assert.False(UIManager.instance.IsUITypeShowing(UIManager.UIType.InteractIcons));
            dialog.ShowUI();
            Assert.True(UIManager.instance.IsUITypeShowing(UIManager.UIType.InteractIcons));
        }

        // J13, AI state icons: an AI deciding its state in the frame loop (Base_AI through WorldspaceIconManager.NewAIState)
        // shows the scene's state icon over itself with its name, state and behaviour; a second AI gets a copy of the icon;
        // an icon whose AI is gone hides.
        [Fact]
        public void AIStateIconFollowsItsAIAndHidesWhenItIsGone()
        {
            LoadManagers();
            var icons = WorldspaceIconManager.instance;
            // The scene's one permanent icon serves the first AI.
            var label = icons.permanentAIState.gameObject;
            var text = label.GetComponentInChildren<Text>(true);
            var rat = new GameObject("Rat").AddComponent<Base_AI>();
            rat.AIName = "Rat 1";
            rat.transform.position = new Vector3(3f, 0f, 0f);

            // 1.5 seconds give the AI time to decide its state.
            EngineLoop.RunSeconds(1.5f);
            Assert.True(label.activeSelf && text.gameObject.activeSelf);
            // Name, state and behaviour, one per line.
            Assert.Equal("Rat 1\nwander\nwander", text.text);
            rat.transform.position = new Vector3(5f, 0f, 2f);
            EngineLoop.RunFrames(1);
            // The icon follows 1.5 units above the AI within one frame.
            Assert.Equal(rat.transform.position + new Vector3(0f, 1.5f, 0f), label.transform.position);
            Assert.True(label.transform.position.x > 4f);

            var other = new GameObject("Other").AddComponent<Base_AI>();
            EngineLoop.RunSeconds(1.5f);
            // The private list is read by field name; the second AI's copy sits at index 1.
            var copy = (List<WSI_AIState>)SerializedFields.Get(icons, "myAI_States");
            Assert.Equal(2, copy.Count);
            Assert.Same(other.transform, copy[1].targetTransform);
            Object.Destroy(rat.gameObject);
            EngineLoop.RunFrames(2);
            // Only the gone AI's icon hides; the copy for the other AI stays shown.
            Assert.False(label.activeSelf);
            Assert.True(copy[1].gameObject.activeSelf);
        }
    }
}
