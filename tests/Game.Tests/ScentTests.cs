using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScentTests : GameTest
    {
        readonly StringWriter log = new StringWriter();
        public ScentTests() { Console.SetOut(log); }
        void AssertNoExceptions() { Assert.DoesNotContain("Exception: ", log.ToString()); }

        // J24: the level's scout walks through a scent source's trigger: the close scent shows, the far one stops, the scent
        // is learned once (walking back through it learns nothing new), the scent manager saves it as known and the notebook shows it.
        [Fact]
        public void WalkingIntoAScentLearnsIt()
        {
            var scout = LevelScout().gameObject;
            var scents = ScentManager.instance;
            var learned = new List<ScentManager.ScentObjectType>();
            ScentManager.ScentLearned onLearned = t => learned.Add(t);
            ScentManager.scentLearned += onLearned;
            try
            {
                var source = new GameObject("Cheese");
                source.transform.position = scout.transform.position + new Vector3(0f, 0.3f, 1.5f);
                source.AddComponent<SphereCollider>().isTrigger = true;
                source.GetComponent<SphereCollider>().radius = 0.5f;
                var emitter = source.AddComponent<ScentEmitter>();
                emitter.myScentType = ScentManager.ScentObjectType.Cheese;
                emitter.myFarParticleSystem = new GameObject("Far").AddComponent<ParticleSystem>();
                emitter.myCloseParticleSystem = new GameObject("Close").AddComponent<ParticleSystem>();
                EngineLoop.RunFrames(3);
                Assert.False(scents.ScentKnown(ScentManager.ScentObjectType.Cheese));

                InputFeed.SetValue("MoveVertical", 1f);
                EngineLoop.RunSeconds(0.7f);
                Assert.True(scents.ScentKnown(ScentManager.ScentObjectType.Cheese));
                Assert.True(emitter.myCloseParticleSystem.emission.enabled);
                Assert.False(emitter.myFarParticleSystem.emission.enabled);
                EngineLoop.RunSeconds(1.5f);
                InputFeed.SetValue("MoveVertical", -1f);
                EngineLoop.RunSeconds(2.5f);
                InputFeed.SetValue("MoveVertical", 0f);
                Assert.True(scout.transform.position.z < source.transform.position.z - 1f, "z " + scout.transform.position.z);
                Assert.Equal(new[] { ScentManager.ScentObjectType.Cheese }, learned);
                Assert.Equal("1", scents.SaveMe()["KnownScentsCount"].Value);

                // The notebook's Scents page lists it; a click shows its name and notes, Back returns to the list.
                InputFeed.Press("ToggleScentsPanel");
                EngineLoop.RunFrames(1);
                InputFeed.Release("ToggleScentsPanel");
                EngineLoop.RunFrames(5);
                Assert.Contains("[Scent Entry Text] Cheese", UIScreen.ActiveTexts());
                Assert.True(UIScreen.Click("Cheese"));
                Assert.Contains("[Scent Name] Cheese", UIScreen.ActiveTexts());
                Assert.Contains("[Scent Note 1] EARTHY + 3", UIScreen.ActiveTexts());
                Assert.True(UIScreen.Click("Back"));
                Assert.DoesNotContain("[Scent Name] Cheese", UIScreen.ActiveTexts());
                Assert.False(NotebookManager.instance.scentShowing);
                AssertNoExceptions();
            }
            finally { ScentManager.scentLearned -= onLearned; }
        }

        // J24 (in range): while ActiveScent is held, the scent a source gives off drifts onto the scout's nose, which
        // registers it with a strength that grows with each whiff and shows an indicator; it fades when the source is gone.
        [Fact]
        public void ActiveScentSmellsWhatDriftsOntoTheNose()
        {
            var smell = LevelScout().GetComponent<Smell>();
            var source = new GameObject("Cheese").AddComponent<ScentEmitter>();
            source.myScentType = ScentManager.ScentObjectType.Cheese;
            source.transform.position = new Vector3(0f, 0.45f, 3f);
            source.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            var far = new GameObject("Far").AddComponent<ParticleSystem>();
            far.transform.SetParent(source.transform, false);
            far.startSpeed = 3f;
            var collision = far.collision;
            collision.enabled = true;
            collision.sendCollisionMessages = true;
            source.myFarParticleSystem = far;

            InputFeed.Press("ActiveScent");
            EngineLoop.RunSeconds(3f);
            Assert.True(smell.activeSmelling);
            var cheese = Assert.Single(smell.myScentData);
            Assert.Equal(ScentManager.ScentObjectType.Cheese, cheese.type);
            Assert.Equal(source.gameObject, cheese.sourceObject);
            Assert.True(cheese.strength > 1f);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<ScentIndicator>());
            InputFeed.Release("ActiveScent");
            UnityEngine.Object.Destroy(source.gameObject);
            EngineLoop.RunSeconds(3f);
            Assert.False(smell.activeSmelling);
            Assert.Equal(0f, cheese.strength);
            AssertNoExceptions();
        }

        // J24 (icons): a player scent emitter placed in the level starts on its scent's icon; while it listens, learning every scent
        // (LearnAllScents) learns all 68, the emitter's own among them.
        [Fact]
        public void ScentEmitterStartsAndEveryScentIsLearned()
        {
            LevelScout();
            var emitter = new GameObject("Mole Scent").AddComponent<PlayerScentEmitterTrigger>();
            emitter.myScentType = ScentManager.ScentObjectType.Mole;
            emitter.myParticleSystem = emitter.gameObject.AddComponent<ParticleSystem>();
            emitter.GetComponent<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Standard Unlit"));
            var learnAll = new GameObject("Learn All Scents").AddComponent<LearnAllScents>();
            EngineLoop.RunFrames(2);
            learnAll.Activate();
            EngineLoop.RunFrames(70);
            Assert.Contains("Scents Learned: 68", log.ToString());
            Assert.All((ScentManager.ScentObjectType[])Enum.GetValues(typeof(ScentManager.ScentObjectType)), t => Assert.True(ScentManager.instance.ScentKnown(t), t.ToString()));
            AssertNoExceptions();
        }

        // J26: a rat that walks into a stinking area turns to a spot outside it; the stink ends after its duration.
        [Fact]
        public void RatEnteringAStinkAreaIsSentAway()
        {
            LevelScout();
            var stink = new GameObject("Stink").AddComponent<StinkArea>();
            stink.transform.position = new Vector3(10f, 0f, 0f);
            stink.myCollider = stink.gameObject.AddComponent<SphereCollider>();
            stink.myCollider.isTrigger = true;
            ((SphereCollider)stink.myCollider).radius = 2f;
            stink.duration = 5f;
            stink.stinkOnStart = true;
            var rat = AITests.MakeAI<Rat_AI>("Rat", new Vector3(16f, 0f, 0f));
            rat.gameObject.tag = "AI";
            EngineLoop.RunFrames(2);

            rat.transform.position = new Vector3(11f, 0f, 0f);
            EngineLoop.RunFrames(2);
            Assert.Contains(rat.targets, t => t.myType == AITargetManager.AITargetType.AIWander && t.transform.position.x > 12f);
            EngineLoop.RunSeconds(5f);
            Assert.False(stink.myCollider.enabled);
            AssertNoExceptions();
        }

        // J26: the level's scout walks into a mud patch (an OverrideScentArea): its own scent object takes the mud's scent,
        // keeps it for the patch's duration after the scout walks out, and then goes back to the scout's scent.
        [Fact]
        public void ScoutWalkingThroughMudSmellsOfItForItsDuration()
        {
            var scent = LevelScout().myScentObject;
            var mud = new GameObject("Mud").AddComponent<BoxCollider>();
            mud.isTrigger = true;
            mud.size = new Vector3(2f, 1f, 1f);
            mud.transform.position = new Vector3(0f, 0.5f, 1.5f);
            var area = mud.gameObject.AddComponent<OverrideScentArea>();
            area.overrideType = ScentManager.ScentObjectType.Dirt;
            area.overrideDuration = 2f;
            EngineLoop.RunFrames(2);
            Assert.Equal(ScentManager.ScentObjectType.Player_Character, scent.myCurrentType);

            InputFeed.SetValue("MoveVertical", 1f);
            EngineLoop.RunSeconds(0.8f);
            InputFeed.SetValue("MoveVertical", 0f);
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(ScentManager.ScentObjectType.Dirt, scent.myCurrentType);
            InputFeed.SetValue("MoveVertical", -1f);
            EngineLoop.RunSeconds(1f);
            InputFeed.SetValue("MoveVertical", 0f);
            Assert.True(scent.transform.position.z < 1f, "z " + scent.transform.position.z);
            Assert.Equal(ScentManager.ScentObjectType.Dirt, scent.myCurrentType);
            EngineLoop.RunSeconds(2f);
            Assert.Equal(ScentManager.ScentObjectType.Player_Character, scent.myCurrentType);
            AssertNoExceptions();
        }

        // J25: each step of the walking scout (its walk clip's events) plays the ground's step sound and starts and feeds its
        // trail with a breadcrumb and a scent print where it stepped, on the prints' layer; both fade after their lifetime.
        [Fact]
        public void WalkingScoutLeavesScentPrintsThatFade()
        {
            var scout = LevelScout();
            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(1f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            EngineLoop.RunFrames(2);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("Footsteps_TypeA"));
            Assert.NotEmpty(TrailManager.instance.myTrails);
            Assert.True(TrailManager.instance.totalBreadcrumbs >= 3, "breadcrumbs " + TrailManager.instance.totalBreadcrumbs);
            var prints = FootStepManager.instance.GetCurrentScentPrints();
            Assert.True(prints.Count >= 3, "prints " + prints.Count);
            Assert.All(prints, p => Assert.InRange(p.transform.position.z, -0.01f, scout.transform.position.z + 0.01f));
            Assert.All(prints, p => Assert.Equal("Smellprints", LayerMask.LayerToName(p.gameObject.layer)));
            EngineLoop.RunSeconds(10.5f);
            Assert.Empty(FootStepManager.instance.GetCurrentScentPrints());
            Assert.Equal(0, TrailManager.instance.totalBreadcrumbs);
            AssertNoExceptions();
        }

        // J24/J25 (smell prints): the scout's smell range takes the scent prints she leaves near her into its visualizer; while
        // ActiveScent is held it shows them as particles, and letting go stops that.
        [Fact]
        public void ActiveScentShowsTheScentPrintsNearTheScout()
        {
            var scout = LevelScout();
            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(1f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            var visualizer = scout.GetComponent<Smell>().mySmellPrintVisualizer;
            var prints = FootStepManager.instance.GetCurrentScentPrints();
            Assert.NotEmpty(prints);
            Assert.All(prints, p => Assert.Contains(p, visualizer.scentPrints));
            Assert.Equal(0, visualizer.myParticleSystem.particleCount);

            InputFeed.Press("ActiveScent");
            EngineLoop.RunSeconds(1f);
            Assert.True(visualizer.activeMode);
            Assert.True(visualizer.myParticleSystem.particleCount >= prints.Count, "particles " + visualizer.myParticleSystem.particleCount);
            InputFeed.Release("ActiveScent");
            EngineLoop.RunSeconds(1f);
            Assert.False(visualizer.activeMode);
            AssertNoExceptions();
        }
    }
}
