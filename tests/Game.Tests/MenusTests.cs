using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenusTests : GameTest
    {
        static Panel MakePanel(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<Panel>();
        }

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
            var menu = new GameObject("Pause Menu");
            var main = MakePanel("Main", menu.transform);
            var options = MakePanel("Options", menu.transform);
            var breadcrumbs = menu.AddComponent<BreadcrumbPanelManager>().With("panels", new[] { main, options });
            menu.SetActive(false);
            var pause = PauseManager.instance.With("rootPanelManager", breadcrumbs);
            var optionsButton = new GameObject("Options Button").AddComponent<Button>();
            optionsButton.transform.SetParent(main.transform, false);
            optionsButton.onClick.AddListener(() => breadcrumbs.LoadPanel("Options"));

            Tap("TogglePause");
            Assert.True(pause.IsPaused());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Cursor.visible);
            Assert.True(menu.activeSelf && main.amShowing && !options.amShowing);

            Assert.True(UIScreen.Click("Options Button"));
            Assert.True(options.amShowing && !main.amShowing);
            Tap("TogglePause");
            Assert.True(pause.IsPaused());
            breadcrumbs.Backtrace();
            Assert.True(main.amShowing && !options.amShowing);

            Tap("TogglePause");
            Assert.False(pause.IsPaused());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Cursor.visible);
        }
            // J13: the player's detector trigger meets an interactable in a physics step and the icon manager puts up a
        // world-space interact icon; HideUIElements hides interact icons, ShowUIElements brings them back.
        [Fact]
        public void DetectorShowsWorldspaceIconThatHideAndShowUIElementsToggle()
        {
            LoadManagers();
            var prefab = new GameObject("WSI Prefab");
            prefab.SetActive(false);
            var iconPrefab = prefab.AddComponent<WSI_WorldspaceInteractIcon>();
            iconPrefab.myAnimator = prefab.AddComponent<Animator>();
            iconPrefab.iconImage = prefab.AddComponent<Image>();
            iconPrefab.buttonMask = new GameObject("Mask");
            var icons = WorldspaceIconManager.instance;
            icons.useWorldSpaceInteractIcons = true;
            icons.myWorldSpaceInteractionIconPrefab = iconPrefab;
            icons.myWorldSpaceIconParent = new GameObject("Icons").transform;

            var player = new GameObject("Player") { tag = "Player" };
            player.AddComponent<Rigidbody>().isKinematic = true;
            player.AddComponent<SphereCollider>().isTrigger = true;
            player.AddComponent<DetectInteractions>();
            var crate = new GameObject("Crate") { tag = "Interactable", layer = 22 };
            crate.transform.position = new Vector3(0.5f, 0f, 0f);
            crate.AddComponent<BoxCollider>().isTrigger = true;
            crate.AddComponent<Interactable>();
            EngineLoop.RunFrames(3);

            var icon = icons.myWorldSpaceIconParent.GetComponentInChildren<WSI_WorldspaceInteractIcon>();
            Assert.NotNull(icon);
            Assert.True(icon.showing);
            var hide = new GameObject("Hide HUD").AddComponent<HideUIElements>();
            hide.uIToHide = new[] { UIManager.UIType.InteractIcons };
            var show = new GameObject("Show HUD").AddComponent<ShowUIElements>().With("hideUI", hide);
            hide.Activate();
            EngineLoop.RunFrames(2);
            Assert.False(icon.showing);
            show.Activate();
            EngineLoop.RunFrames(2);
            Assert.True(icon.showing);
        }
    }
}
