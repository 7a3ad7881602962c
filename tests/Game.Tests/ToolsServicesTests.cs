using System;
using System.Collections.Generic;
using System.IO;
using ARCHITECT;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ToolsServicesTests : GameTest
    {
        // Runs an action and returns what it wrote to the log (the stand-in logs to standard output).
        static string Logged(Action action)
        {
            // Console.Out is process-wide; the finally restores it even when the action throws, so
            // later tests still log normally.
            var previous = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(previous); }
            return log.ToString();
        }

        // J49: the "Search Through Renderers" context menu lists the scene's renderers that lack a material.
        [Fact]
        public void FindMissingMaterialsListsRenderersWithoutMaterial()
        {
            var material = new Material(Shader.Find("Standard"));
            var good = new GameObject("Good").AddComponent<MeshRenderer>();
            good.sharedMaterial = material;
            var empty = new GameObject("Empty").AddComponent<MeshRenderer>();
            var partial = new GameObject("Partial").AddComponent<MeshRenderer>();
            partial.sharedMaterials = new[] { material, null };
            var particles = new GameObject("Particles").AddComponent<ParticleSystemRenderer>();
            particles.sharedMaterials = new[] { material, null };
            var tool = new GameObject("Tool").AddComponent<FindMissingMaterials>();

            tool.GetRenderers();
            // Compared as sets because order is not part of the rule. Good has every slot filled
            // and is left out. Partial is in because a single null slot counts. The particle
            // renderer is skipped until asked for.
            Assert.Equal(new HashSet<Renderer> { empty, partial }, new HashSet<Renderer>(tool.renderers));

            tool.includeParticleSystems = true;
            tool.GetRenderers();
            // Three: Empty, Partial and now Particles.
            Assert.Equal(3, tool.renderers.Count);
            Assert.Contains(particles, tool.renderers);
        }

        // J49: editing PlaceAlongPath in the inspector (OnValidate) fills the path with evenly spaced prefab copies.
        [Fact]
        public void PlaceAlongPathSpacesCopiesEvenly()
        {
            var path = new GameObject("Path").AddComponent<Cinemachine.CinemachineSmoothPath>();
            // A straight path 10 units long along x.
            path.m_Waypoints = new[] { new Cinemachine.CinemachineSmoothPath.Waypoint { position = Vector3.zero }, new Cinemachine.CinemachineSmoothPath.Waypoint { position = new Vector3(10f, 0f, 0f) } };
            var fencePost = new GameObject("FencePost");
            var tool = new GameObject("Placer").AddComponent<PlaceAlongPath>();
            tool.myPath = path;
            tool.prefabToPopulate = fencePost;
            tool.parentTransform = tool.transform;
            tool.totalValue = 5;
            tool.offsetPosition = new Vector3(0f, 1f, 0f);

            tool.OnValidate();
            Assert.True(tool.isValid);
            Assert.Equal(5, tool.populatedTransforms.Count);
            for (int i = 0; i < 5; i++)
            {
                // Five copies on 10 units land at x = 0, 2, 4, 6, 8: the step is length / count,
                // so no copy sits on the path's end. The y of 1 is offsetPosition.
                Assert.Equal(i * 2f, tool.populatedTransforms[i].position.x, 2);
                Assert.Equal(1f, tool.populatedTransforms[i].position.y, 2);
            }
        }

        // J50: loading a debug scene turns debug mode on (cursor shown); its window, drawn with the player hidden from the AI, takes
        // the host's clicks: Hide Player From AI clicked off lets a rat see the scout, clicked on again it makes the rat forget the
        // scout and the scout hidden; a noise shows its indicator and the fly cam flies. A normal scene turns debug mode off.
        [Fact]
        public void DebugModeHidesThePlayerFromTheAI()
        {
            var scout = LevelScout();
            DebugMode.instance.debugScenes = new List<string> { "DebugRoom" };
            SceneManager.Register("DebugRoom", () => new GameObject("Room"));
            SceneManager.Register("PlainRoom", () => new GameObject("Room"));
            SceneManager.LoadScene("DebugRoom", LoadSceneMode.Additive);
            EngineLoop.RunFrames(2);
            Assert.True(DebugMode.instance.active);
            Assert.True(Cursor.visible);
            // The debug scene's load alone has already hidden the scout, before any click.
            Assert.True(scout.hidden);
            // The first click turns the hiding off.
            Program.Command("click Hide Player From AI");
            Assert.False(scout.hidden);
            // A noise shows its indicator, sized by its volume, for the indicator's time.
            Singleton<NoiseManager>.instance.MakeNoiseAt(new Vector3(2f, 0f, 3f), 1.5f);
            var indicator = DebugMode.instance.transform.Find("Debug Indicator(Clone)");
            Assert.Equal(new Vector3(2f, 0f, 3f), indicator.position);
            // A volume of 1.5 gives a scale of 3, twice the volume.
            Assert.Equal(3f, indicator.localScale.x);
            // 55 frames is 1.1 s at this loop's 50 frames a second.
            EngineLoop.RunFrames(55);
            // Unity's == reports a destroyed object as null while the C# reference is still set,
            // so Assert.Null would not see it gone.
            Assert.True(indicator == null);

            // Two units from the scout, inside both the visual range of 5 and the eyes' trigger
            // radius of 4.
            var rat = AITests.MakeAI<Rat_AI>("Rat", scout.transform.position + new Vector3(0f, 0f, -2f));
            // Every layer but Ignore Raycast blocks or reveals.
            rat.visibleLayers = ~LayerMask.GetMask("Ignore Raycast");
            rat.visualRange = 5f;
            rat.visualAngle = 60f;
            rat.playerAwarenessGainCurve = AnimationCurve.Linear(0f, 1f, 5f, 3f);
            rat.myRelevantTargetTypes = new List<AITargetManager.AITargetType> { AITargetManager.AITargetType.Player };
            var eyes = new GameObject("Eyes").AddComponent<SphereCollider>();
            eyes.transform.SetParent(rat.transform, false);
            eyes.transform.localPosition = new Vector3(0f, 0.3f, 0f);
            eyes.isTrigger = true;
            eyes.radius = 4f;
            eyes.gameObject.AddComponent<AIVision>().myAI = rat;
            rat.eyes = eyes.transform;
            EngineLoop.RunFrames(5);
            // The rat has had five frames to see the scout and take her as its target.
            Assert.Same(scout.GetComponent<AITarget>(), rat.currentTarget);

            // The second click hides her again; a single frame is enough for the rat to drop her.
            Program.Command("click Hide Player From AI");
            EngineLoop.RunFrames(1);
            Assert.Null(rat.currentTarget);
            Assert.True(scout.hidden);

            // The window's Fly Cam toggle: the fly cam holds the scout still and flies on the move axes.
            Program.Command("click Fly Cam");
            var flyCam = UnityEngine.Object.FindObjectOfType<DebugFlyCamBody>();
            Input.SetAxis("Vertical", 1f);
            // 50 frames is one second at this loop's rate.
            EngineLoop.RunFrames(50);
            Assert.True(flyCam.transform.position.z > 9f);
            // Movement stays off while the fly cam is flying.
            Assert.False(ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));

            // Loaded additively, a scene not in debugScenes switches debug mode off, and the fly
            // cam with it.
            SceneManager.LoadScene("PlainRoom", LoadSceneMode.Additive);
            EngineLoop.RunFrames(2);
            Assert.False(DebugMode.instance.active);
            Assert.False(DebugMode.instance.flyCamActive);
        }

        // J50, the fly cam on the keys: held W flies it forward, as Unity's default Vertical axis reads the key.
        [Fact]
        public void FlyCamFliesForwardOnKeyW()
        {
            LevelScout();
            DebugMode.instance.debugScenes = new List<string> { "DebugRoom" };
            SceneManager.Register("DebugRoom", () => new GameObject("Room"));
            SceneManager.LoadScene("DebugRoom", LoadSceneMode.Additive);
            EngineLoop.RunSeconds(1f);
            Program.Command("click Fly Cam");
            var flyCam = UnityEngine.Object.FindObjectOfType<DebugFlyCamBody>().transform;
            var start = flyCam.position;

            Program.Command("key W");
            EngineLoop.RunFrames(50);
            // Measured along the cam's own forward, so the check holds whichever way the cam
            // faces.
            Assert.True(Vector3.Dot(flyCam.position - start, flyCam.forward) > 5f);
        }

        // J50, scales: the debug window's Human makes a scout three and a half times the mouse's size the player, who walks on the
        // keys with her camera live behind her; Badger swaps her for one six times the size; Mouse gives Sophia back as the
        // player, and the large scout and her camera go.
        [Fact]
        public void DebugScaleButtonsSwitchThePlayerScout()
        {
            var sophia = LevelScout();
            DebugMode.instance.debugScenes = new List<string> { "DebugRoom" };
            SceneManager.Register("DebugRoom", () => new GameObject("Room"));
            SceneManager.LoadScene("DebugRoom", LoadSceneMode.Additive);
            EngineLoop.RunFrames(2);
            var brain = Camera.main.GetComponent<Cinemachine.CinemachineBrain>();

            Program.Command("click Human");
            var human = (PlayerMovement_Scout)PlayerManager.instance.playerMovement;
            Assert.NotSame(sophia, human);
            Assert.Equal(3.5f, human.transform.localScale.x);
            Program.Command("key W");
            EngineLoop.RunSeconds(1f);
            // The message prints the position if the check fails.
            Assert.True(human.transform.position.z > 1f, "at " + human.transform.position);
            var live = (Cinemachine.CinemachineVirtualCamera)brain.ActiveVirtualCamera;
            Assert.Same(human.transform, live.Follow);
            // The main camera takes the live virtual camera's pose exactly, and that pose is more
            // than 10 units behind the scout.
            Assert.Equal(live.transform.position, Camera.main.transform.position);
            Assert.True(Camera.main.transform.position.z < human.transform.position.z - 10f);
            // Released so W is not still held when the next scout comes in.
            Program.Command("key W up");

            Program.Command("click Badger");
            var badger = PlayerManager.instance.playerMovement;
            Assert.Equal(6f, badger.transform.localScale.x);
            // Unity's == sees the destroyed human scout as null.
            Assert.True(human == null);
            // One frame for the brain to go live on the badger's camera.
            EngineLoop.RunFrames(1);
            Assert.Same(badger.transform, ((Cinemachine.CinemachineVirtualCamera)brain.ActiveVirtualCamera).Follow);

            Program.Command("click Mouse");
            EngineLoop.RunFrames(2);
            Assert.Same(sophia, PlayerManager.instance.playerMovement);
            Assert.True(sophia.gameObject.activeSelf);
            Assert.True(badger == null);
            // With Sophia back, no virtual camera is live on the brain.
            Assert.Null(brain.ActiveVirtualCamera);
        }

        // J51: a vote button submits the Architect task once; the points display updates, greeting without a Steam name.
        [Fact]
        public void ArchitectVoteUpdatesPointsDisplayWithoutSteam()
        {
            var canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
            var displayGo = new GameObject("Points");
            displayGo.transform.SetParent(canvas, false);
            // Built inactive so its Text fields are set before it wakes.
            displayGo.SetActive(false);
            var display = displayGo.AddComponent<ArchitectPointsDisplay>();
            display.welcomeText = new GameObject("Welcome").AddComponent<Text>();
            display.welcomeEllipsis = new GameObject("Ellipsis").AddComponent<Text>();
            display.architectPointsText = new GameObject("PointsText").AddComponent<Text>();
            displayGo.SetActive(true);
            var vote = new GameObject("Vote").AddComponent<ArchitectVoteGUIButton>();
            // Fresh sentinels so the count below sees only this test's votes.
            vote.GCC_VOTE_SENTINEL = "vote-" + Guid.NewGuid().ToString("N");
            vote.ARCHITECT_TASK_SENTINEL = "task-" + Guid.NewGuid().ToString("N");
            vote.task_value = 25;
            var button = vote.gameObject.AddComponent<Button>();
            button.onClick.AddListener(vote.SubmitArchitectTaskAndGCCVote);
            EngineLoop.RunFrames(2);
            int before = ArchitectsManager.instance.architectPoints;
            // "Welcome" with nothing added, as there is no Steam name.
            Assert.Equal("Welcome", display.welcomeText.text);

            button.onClick.Invoke();
            // Two clicks: the points go up by 25 only once, but the vote is recorded twice.
            button.onClick.Invoke();
            EngineLoop.RunFrames(2);
            Assert.Equal(before + 25, ArchitectsManager.instance.architectPoints);
            // "N0" adds group separators, which depend on the current culture.
            Assert.Equal("Architect Points: " + (before + 25).ToString("N0"), display.architectPointsText.text);
            // votes is private, so it is read through SerializedFields.
            var votes = (List<string>)SerializedFields.Get(GCC.Singleton<GCC.MessagingAPI>.instance, "votes");
            Assert.Equal(2, votes.FindAll(v => v == vote.GCC_VOTE_SENTINEL).Count);
        }

        // J51: a link button opens its URL; a found geocache sends its analytics event only for the NonHeatmaps group.
        [Fact]
        public void OpenUrlAndGeocacheAnalyticsEvent()
        {
            LoadManagers();
            var link = new GameObject("Link").AddComponent<openBrowserLink>();
            var button = link.gameObject.AddComponent<Button>();
            button.onClick.AddListener(() => link.loadSetURL("https://example.org/store"));
            // openBrowserLink's URL shows up in the log with an "OpenURL: " prefix.
            Assert.Contains("OpenURL: https://example.org/store", Logged(() => button.onClick.Invoke()));

            var cacheParent = new GameObject("Cache Spot");
            var cache = new GameObject("Geocache").AddComponent<Geocache>();
            cache.transform.SetParent(cacheParent.transform, false);
            var pickup = new GameObject("Pickup").AddComponent<PickupGeocacheActivatable>();
            pickup.myGeoCache = cache;
            EngineLoop.RunFrames(1);

            AnalyticsManager.instance.currentAnalyticsType = AnalyticsManager.AnalyticsType.PlayerPosition;
            // The PlayerPosition group sends no geocache event.
            Assert.DoesNotContain("geocache_found", Logged(() => { pickup.Activate(); EngineLoop.RunFrames(1); }));
            AnalyticsManager.instance.currentAnalyticsType = AnalyticsManager.AnalyticsType.NonHeatmaps;
            Assert.Contains("Analytics event geocache_found: scene_name=", Logged(() => { pickup.Activate(); EngineLoop.RunFrames(1); }));
        }

        // J51: a client in the FramesPerSecond group, the application in focus, measures its frame rate (50 a second here) and
        // keeps a sample of it each time its sample interval passes.
        [Fact]
        public void FpsAnalyticsSampleTheFrameRate()
        {
            LoadManagers();
            var analytics = AnalyticsManager.instance;
            analytics.currentAnalyticsType = AnalyticsManager.AnalyticsType.FramesPerSecond;
            // Five seconds at 50 frames a second.
            string log = Logged(() => EngineLoop.RunSeconds(5f));
            Assert.DoesNotContain("Exception", log);
            Assert.InRange((float)SerializedFields.Get(analytics, "fps"), 48f, 52f);
            // 4 or 5 samples, depending on whether the last interval finishes inside the run.
            Assert.InRange(((List<float>)SerializedFields.Get(analytics, "fpsSampleHistory")).Count, 4, 5);
        }
    }
}
