using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ScentTests : GameTest
    {
        readonly StringWriter log = new StringWriter();
        public ScentTests() { Console.SetOut(log); }
        void AssertNoExceptions() { Assert.DoesNotContain("Exception: ", log.ToString()); }

        // The player as the physics sees it: tagged, a body and a capsule.
        static GameObject MakePlayer(Vector3 at)
        {
            var player = new GameObject("Player") { tag = "Player" };
            player.transform.position = at;
            var body = player.AddComponent<Rigidbody>();
            body.useGravity = false;
            player.AddComponent<CapsuleCollider>();
            return player;
        }

        // J24: the level's scout walks through a scent source's trigger: the close scent shows, the far one stops, the scent
        // is learned once (walking back through it learns nothing new) and the scent manager saves it as known.
        [Fact]
        public void WalkingIntoAScentLearnsIt()
        {
            LoadManagers();
            SceneManager.LoadScene(Scenes.Level);
            EngineLoop.RunFrames(2);
            var scout = GameObject.FindWithTag("Player");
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
                AssertNoExceptions();
            }
            finally { ScentManager.scentLearned -= onLearned; }
        }

        // J24 (in range): the scent a source gives off drifts onto the player's nose, which registers it with a
        // strength that grows with each whiff and fades when the source is gone.
        [Fact]
        public void ScentDriftingOntoTheNoseIsSmelled()
        {
            LoadManagers();
            ScentManager.instance.scentColors = new List<Color>(new Color[Enum.GetValues(typeof(ScentManager.ScentObjectType)).Length]);
            var source = new GameObject("Cheese").AddComponent<ScentEmitter>();
            source.myScentType = ScentManager.ScentObjectType.Cheese;
            var far = new GameObject("Far").AddComponent<ParticleSystem>();
            far.transform.SetParent(source.transform, false);
            far.startSpeed = 3f;
            var collision = far.collision;
            collision.enabled = true;
            collision.sendCollisionMessages = true;
            source.myFarParticleSystem = far;
            var player = MakePlayer(new Vector3(0f, 0f, 3f));
            var smell = player.AddComponent<Smell>();
            smell.scentStrengthPerDetection = 1f;
            smell.scentStrengthMaximum = 5f;
            smell.scentStrengthDecay = 0.05f;
            var nose = new GameObject("Nose").AddComponent<ScentDetection>();
            nose.transform.SetParent(player.transform, false);
            nose.gameObject.AddComponent<SphereCollider>();
            nose.myNose = smell;

            EngineLoop.RunSeconds(3f);
            var cheese = Assert.Single(smell.myScentData);
            Assert.Equal(ScentManager.ScentObjectType.Cheese, cheese.type);
            Assert.Equal(source.gameObject, cheese.sourceObject);
            Assert.True(cheese.strength > 1f);
            UnityEngine.Object.Destroy(source.gameObject);
            EngineLoop.RunSeconds(3f);
            Assert.Equal(0f, cheese.strength);
            AssertNoExceptions();
        }

        // J26: a rat that walks into a stinking area turns to a spot outside it; the stink ends after its duration.
        [Fact]
        public void RatEnteringAStinkAreaIsSentAway()
        {
            LoadManagers();
            AITests.GiveTargetPrefab();
            new GameObject("NoiseManager").AddComponent<NoiseManager>();
            var stink = new GameObject("Stink").AddComponent<StinkArea>();
            stink.myCollider = stink.gameObject.AddComponent<SphereCollider>();
            stink.myCollider.isTrigger = true;
            ((SphereCollider)stink.myCollider).radius = 2f;
            stink.duration = 5f;
            stink.stinkOnStart = true;
            var rat = AITests.MakeAI<Rat_AI>("Rat", new Vector3(6f, 0f, 0f));
            rat.gameObject.tag = "AI";
            EngineLoop.RunFrames(2);

            rat.transform.position = new Vector3(1f, 0f, 0f);
            EngineLoop.RunFrames(2);
            Assert.Contains(rat.targets, t => t.myType == AITargetManager.AITargetType.AIWander && t.transform.position.x > 2f);
            EngineLoop.RunSeconds(5f);
            Assert.False(stink.myCollider.enabled);
            AssertNoExceptions();
        }

        // J25: each footstep of the player on tagged ground starts its trail, plays the ground's step sound and leaves
        // a scent print that lasts its lifetime times the ground's scent modifier.
        [Fact]
        public void FootstepsLeaveScentPrintsThatFade()
        {
            LoadManagers();
            new GameObject("TrailManager").AddComponent<TrailManager>();
            FootStepManager.instance
                .With("tagStringAssociations", new List<TagStringAssociation> { new TagStringAssociation { tag = "Dirt", terrainTag = TerrainTags.TypeA } })
                .With("tagAudioClipAssociations", new List<TagInformationAssociation> {
                    new TagInformationAssociation { terrainTag = TerrainTags.TypeA, audioSoundGroup = "StepDirt", scentLifeModifier = 2f } });
            var ground = new GameObject("Ground") { tag = "Dirt" };
            ground.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            var printPrefab = AITests.Prefab("ScentPrint prefab");
            printPrefab.AddComponent<ScentPrint>().printLifetime = 1f;
            var player = MakePlayer(Vector3.zero);
            var maker = player.AddComponent<TrailMaker>();
            maker.myTrailType = TrailType.Player;
            maker.scentPrintPrefab = printPrefab;
            maker.groundlayers = ~0;
            EngineLoop.RunFrames(10);
            Assert.Single(TrailManager.instance.myTrails);

            player.transform.position = new Vector3(3f, 0f, 0f);
            maker.RightFootBreadcrumb();
            EngineLoop.RunFrames(1);
            var prints = FootStepManager.instance.GetCurrentScentPrints();
            Assert.Equal(2, prints.Count);
            Assert.True(Vector3.Distance(new Vector3(3f, 0f, 0f), prints[1].transform.position) < 0.01f);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("StepDirt"));
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(2, prints.Count);
            EngineLoop.RunSeconds(1f);
            Assert.Empty(FootStepManager.instance.GetCurrentScentPrints());
            AssertNoExceptions();
        }
    }
}
