using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SavesTests : GameTest
    {
        // The program's level and scout, with a saveable crate (returned) and a jam pot placed in it.
        static GameObject EnterLevel()
        {
            LevelScout();
            var crate = new GameObject("Crate");
            var saveable = crate.AddComponent<GameObjectSaveable>().With("uniqueId", "crate-1");
            saveable.myGameObjects = new List<GameObject> { crate };
            // With World saving, the restored value is compared directly against
            // transform.position.
            saveable.positionSaveType = GameObjectSaveable.SaveType.World;
            var jam = new GameObject("Jam").AddComponent<PickupJam>();
            jam.jamID = 7;
            jam.transform.position = new Vector3(-3f, 0f, 0f);
            jam.myInteractionCollider = jam.gameObject.AddComponent<SphereCollider>();
            jam.myTimelineDirector = jam.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
            EngineLoop.RunFrames(1);
            return crate;
        }

        // The scout walks forward (or back) for a while, then stands.
        static void Walk(float forward, float seconds)
        {
            InputFeed.SetValue("MoveVertical", forward);
            EngineLoop.RunSeconds(seconds);
            InputFeed.SetValue("MoveVertical", 0f);
            // Two frames after input stops let the scout come to a stand.
            EngineLoop.RunFrames(2);
        }

        // J6: the scout walks into the level's checkpoint, the level's saveables are written as JSON to PlayerPrefs,
        // and ResetToCheckpoint brings the saved state back after it changed.
        [Fact]
        public void CheckpointTriggerSavesAndResetToCheckpointRestoresSaveables()
        {
            var crate = EnterLevel();
            crate.transform.position = new Vector3(1f, 2f, 3f);
            Walk(1f, 2f);
            Assert.True(Singleton<SaveManager>.instance.HasCheckpointDataForScene(Scenes.Level));
            // The checkpoint JSON is looked up by the saveable's uniqueId.
            Assert.Contains("crate-1", PlayerPrefs.GetString(SaveManager.checkpointSaveKey));

            crate.transform.position = new Vector3(-5f, 0f, 0f);
            new GameObject("Reset").AddComponent<ResetToCheckpoint>().Activate();
            EngineLoop.RunSeconds(3f);
            Assert.Equal(new Vector3(1f, 2f, 3f), crate.transform.position);
        }

        // J6: a soft checkpoint of a level with many saveables that a level load cuts short (the saveables it walks through
        // replaced by the new level's) still ends, so the new level's checkpoint saves when the scout walks into it.
        [Fact]
        public void SoftCheckpointCutShortByALevelLoadLetsTheNextCheckpointSave()
        {
            LevelScout();
            // There are enough saveables that the soft checkpoint is still working through them
            // when the level load replaces them.
            for (int i = 0; i < 45; i++)
            {
                var crate = new GameObject("Crate " + i);
                crate.AddComponent<GameObjectSaveable>().With("uniqueId", "crate-" + i).myGameObjects = new List<GameObject> { crate };
            }
            EngineLoop.RunFrames(1);
            Singleton<SaveManager>.instance.CreateSoftCheckpoint();
            SceneManager.LoadScene(Scenes.Level);
            EngineLoop.RunFrames(5);
            // The cut-short soft checkpoint left no data for the level, so the save seen after the
            // walk must come from the new level's checkpoint.
            Assert.False(Singleton<SaveManager>.instance.HasCheckpointDataForScene(Scenes.Level));
            Walk(1f, 2f);
            Assert.True(Singleton<SaveManager>.instance.HasCheckpointDataForScene(Scenes.Level));
        }

        // J6 rules: a later checkpoint (walking back through it) waits out its safety delay; dying inside it (LoadCheckpoint)
        // drops that save and reloads the last good one; ClearCheckpointActivatable then leaves no checkpoint to continue from.
        [Fact]
        public void DeathDuringTheSafetyDelayKeepsTheLastGoodCheckpoint()
        {
            var crate = EnterLevel();
            crate.transform.position = new Vector3(1f, 2f, 3f);
            Walk(1f, 2f);

            // This position is written as "7:7:7" if it gets saved, and the assert below checks
            // for that text.
            crate.transform.position = new Vector3(7f, 7f, 7f);
            // Walking back passes through the checkpoint again, and the death below lands inside
            // its safety delay.
            Walk(-1f, 2f);
            new GameObject("Death").AddComponent<LoadCheckpoint>().Activate();
            // The wait has to outlast both the safety delay and the reload.
            EngineLoop.RunSeconds(8f);
            Assert.Equal(new Vector3(1f, 2f, 3f), crate.transform.position);
            Assert.DoesNotContain("7:7:7", PlayerPrefs.GetString(SaveManager.checkpointSaveKey));

            new GameObject("Clear").AddComponent<ClearCheckpointActivatable>().Activate();
            Assert.False(Singleton<SaveManager>.instance.HasCheckpointData());
        }

        // J6 with J33: a story bool set true reads back as 1 (a bool still), and the level's InkSaveable brings it back true
        // from a checkpoint after it changed.
        [Fact]
        public void StoryBoolRoundTripsThroughInkSaveableAndCheckpoint()
        {
            LevelScout();
            new GameObject("Story Variables").AddComponent<InkSaveable>().With("uniqueId", "ink-1");
            var dialog = Singleton<DialogManager>.instance;
            dialog.SetStoryVariable("agreed", "true");
            // A story bool reads back as 1 and still counts as a bool.
            Assert.Equal(1, dialog.GetStoryVariable("agreed"));
            Assert.True(dialog.IsStoryVariableBool("agreed"));
            Walk(1f, 2f);
            Assert.Contains("ink-1", PlayerPrefs.GetString(SaveManager.checkpointSaveKey));

            // The story variable is changed away from the saved value so that only the checkpoint
            // can bring back 1.
            dialog.SetStoryVariable("agreed", "false");
            new GameObject("Reset").AddComponent<ResetToCheckpoint>().Activate();
            EngineLoop.RunSeconds(3f);
            Assert.Equal(1, dialog.GetStoryVariable("agreed"));
            Assert.True(dialog.IsStoryVariableBool("agreed"));
        }

        // J6 (J31): the list of refugees rescued through the dumbwaiter (here the fourth) is kept by the checkpoint, and loading
        // the checkpoint brings back that same refugee to show.
        [Fact]
        public void RescuedRefugeesListRoundTripsThroughACheckpoint()
        {
            EnterLevel();
            var loader = Part<LoadSavedRefugees>("Saved Refugees");
            var saveable = loader.gameObject.AddComponent<LoadRefugeeSaveable>();
            saveable.uniqueId = "refugees-1";
            saveable.loadSavedRefugees = loader;
            loader.savedRefugees = new List<Refugee_AI>();
            loader.toLoadRefugees = new List<Refugee_AI>();
            loader.loadRefugees = new List<Refugee_AI>();
            for (int i = 0; i < 4; i++)
            {
                loader.savedRefugees.Add(AITests.MakeAI<Refugee_AI>("Rescued R" + i, new Vector3(-10f, 0f, i)));
                // Rescued refugees start hidden.
                loader.savedRefugees[i].gameObject.SetActive(false);
                loader.toLoadRefugees.Add(AITests.MakeAI<Refugee_AI>("R" + i, new Vector3(10f, 0f, i)));
            }
            EngineLoop.RunFrames(1);
            var r3 = loader.toLoadRefugees[3];
            // R3 is hidden before loading, so seeing it active after loader.Activate shows the
            // load worked.
            Assert.False(r3.gameObject.activeSelf);
            loader.loadRefugees.Add(r3);
            Walk(1f, 2f);

            // The list is emptied so that its contents after the reset can only come from the
            // checkpoint.
            loader.loadRefugees.Clear();
            new GameObject("Reset").AddComponent<ResetToCheckpoint>().Activate();
            EngineLoop.RunSeconds(3f);
            Assert.Equal(new[] { r3 }, loader.loadRefugees);
            loader.Activate();
            Assert.True(r3.gameObject.activeSelf);
        }

        // J6: a lockable door saved unlocked and open, then locked and closed, loads unlocked and open again.
        [Fact]
        public void LockableDoorLoadsOpenAndUnlocked()
        {
            EnterLevel();
            var door = Part<LockableDoor>("Door");
            door.myAnimator = door.gameObject.AddComponent<Animator>();
            // The door starts locked, so it is unlocked first and then opened.
            door.locked = true;
            var saveable = door.gameObject.AddComponent<LockableDoorSaveable>();
            saveable.uniqueId = "door-1";
            saveable.theDoor = door;
            EngineLoop.RunFrames(1);
            door.Unlock();
            door.Open();
            Walk(1f, 2f);

            // The door is closed before it is locked, the reverse of how it was opened.
            door.Close();
            door.Lock();
            new GameObject("Reset").AddComponent<ResetToCheckpoint>().Activate();
            EngineLoop.RunSeconds(3f);
            Assert.False(door.locked);
            Assert.True(door.open);
            // The animator's "Open" bool is restored along with the door's own field.
            Assert.True(door.myAnimator.GetBool("Open"));
        }

        // J6 (J27, J31): past the checkpoint, the following scout comes up close behind the standing scout; a reload (as a rat's
        // capture or a death does) puts her back where it saved her, against the follower's body, and she stands there on the ground.
        [Fact]
        public void ReloadedScoutStandsOnTheGroundBesideTheFollower()
        {
            var scout = LevelScout();
            EngineLoop.RunSeconds(1f);
            InputFeed.SetValue("MoveVertical", 1f);
            // She walks for 75 frames and then stands for 4 seconds so the follower can come up
            // close behind her before the reload.
            EngineLoop.RunFrames(75);
            InputFeed.SetValue("MoveVertical", 0f);
            EngineLoop.RunSeconds(4f);
            Singleton<SaveManager>.instance.LoadLastCheckpoint();
            EngineLoop.RunSeconds(3f);
            // She must be within 0.01 of the saved point, on the ground.
            Assert.InRange(Vector3.Distance(scout.transform.position, new Vector3(0f, 0f, 2.38f)), 0f, 0.01f);
        }

        // J6 (J19): a checkpoint reset taken while the scout hangs from a ledge sets her back where it saved her, no longer
        // kinematic, and she walks on from there.
        [Fact]
        public void ScoutWalksAfterAResetTakenWhileHanging()
        {
            var scout = LevelScout();
            Walk(1f, 2f);
            PlayerTests.Ledge(new Vector3(-8f, 1f, 6f));
            // She is placed 0.2 short of the ledge on z (6 − 5.8).
            scout.transform.position = new Vector3(-8f, 1f, 5.8f);
            EngineLoop.RunSeconds(0.5f);
            InputFeed.Press("DescendToLedge");
            EngineLoop.RunFrames(1);
            InputFeed.Release("DescendToLedge");
            EngineLoop.RunSeconds(1f);
            Assert.True(scout.onLedge);

            new GameObject("Reset").AddComponent<ResetToCheckpoint>().Activate();
            EngineLoop.RunSeconds(3f);
            // Hanging leaves the rigidbody kinematic, and after the reset she must be able to move
            // under physics again.
            Assert.False(scout.myRB.isKinematic);
            float z = scout.transform.position.z;
            Walk(-1f, 1f);
            // One second of walking back has to cover more than 0.5 on z.
            Assert.True(scout.transform.position.z < z - 0.5f, "z " + scout.transform.position.z);
        }

        // J7: jam collected and a persistent flag set in a level are written to the persistent save at a checkpoint,
        // and a new session of the game reads them back when its managers come up.
        [Fact]
        public void PersistentProgressSurvivesANewSession()
        {
            EnterLevel();
            UnityEngine.Object.FindObjectOfType<PickupJam>().JamCollected();
            LevelManager.instance.SetPersistentFlag("met_owl", 1);
            // The walk through the checkpoint is what writes the jam and the flag to the
            // persistent save.
            Walk(1f, 2f);

            // Resetting the engine and bringing the managers up again acts as a new session, so
            // only what the checkpoint wrote persists.
            EngineLoop.Reset();
            LoadManagers();
            EngineLoop.RunFrames(5);
            Assert.True(ProgressionManager.instance.IsJamCollected(7));
            Assert.Equal(100, ProgressionManager.instance.numJamCollectedInGame);
            Assert.Equal(1, LevelManager.instance.GetPersistentFlag("met_owl"));
        }

        // J7, J40: a gear rank given in a level is written to the persistent save at a checkpoint, and a new session of the
        // game has it back when its managers come up.
        [Fact]
        public void GearRanksSurviveANewSession()
        {
            EnterLevel();
            var gear = new GameObject("Hat Reward").AddComponent<UpdateGear>();
            gear.gearToSet = new List<RankChange> { new RankChange(PlayerManager.Character.Sophia, RankChange.Gear.Hat, RankManager.PlayerRank.Silver) };
            EngineLoop.RunFrames(1);
            gear.Activate();
            Walk(1f, 2f);

            EngineLoop.Reset();
            LoadManagers();
            EngineLoop.RunFrames(5);
            Assert.Equal(RankManager.PlayerRank.Silver, RankManager.instance.sophiaHatRank);
            // Liam's hat stays Bronze, which shows that only Sophia's hat rank changed.
            Assert.Equal(RankManager.PlayerRank.Bronze, RankManager.instance.liamHatRank);
        }

        // Our prefs in a company/product folder, as a player keeps them, and another product's folder beside it.
        string OtherProductFolder(string product)
        {
            // Our data folder and the other product's folder sit side by side under the same
            // company folder.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(dataDir, "ZalraFen", "Act IV"));
            EngineLoop.Reset();
            // Tests write that product's PlayerPrefs.json into the returned path.
            return Directory.CreateDirectory(Path.Combine(dataDir, "ZalraFen", product)).FullName;
        }

        // J8: the first act's prefs, in that product's own PlayerPrefs layout, are imported at start: its jam and ranks
        // count here, and ActivateBasedOnJamPercent fires the threshold that the imported jam reaches.
        [Fact]
        public void EarlierActSaveIsImportedAndDrivesJamThresholds()
        {
            var act1 = OtherProductFolder("The Lost Legends of Redwall - The Scout");
            var save = new JSONClass();
            // Each section is a JSON string nested inside the outer JSON object, and that whole
            // object is stored as a single string value under PERSISTENT_SAVE_FILE.
            save["ProgressionData"] = "{\"jamCollected_Count\":\"2\",\"jamCollected_0_Value\":\"200\",\"jamCollected_1_Value\":\"100\"}";
            save["DocumentSaveData"] = "{}";
            save["RankSaveData"] = "{\"coatSophia\":\"2\"}";
            File.WriteAllText(Path.Combine(act1, "PlayerPrefs.json"),
                JsonSerializer.Serialize(new Dictionary<string, string> { { "PERSISTENT_SAVE_FILE", save.ToString() } }));

            LoadManagers();
            EngineLoop.RunFrames(10);
            // The imported count is the sum of the first act's two jamCollected values, 200 + 100
            // = 300.
            Assert.Equal(300, ExternalGameSaveManager.instance.jamCollected);
            // The rank comes from "coatSophia":"2" and is compared as the enum value 2.
            Assert.Equal((RankManager.PlayerRank)2, RankManager.instance.sophiaCoatRank);

            var reward = new GameObject("Reward");
            // The reward starts inactive, so the final assert proves that the 0.5 threshold's
            // SetObjectActiveStatus ran.
            reward.SetActive(false);
            var show = new GameObject("Show").AddComponent<SetObjectActiveStatus>();
            show.myType = SetObjectActiveStatus.Type.SetActive;
            show.myGameObjects = new List<GameObject> { reward };
            var percent = new GameObject("JamCheck").AddComponent<ActivateBasedOnJamPercent>();
            // The 0.9 threshold has no activatables, so only the 0.5 threshold can make the reward
            // active.
            percent.jamThresholds = new List<ActivateBasedOnJamPercent.JamThreshold>
            {
                new ActivateBasedOnJamPercent.JamThreshold { jamPercent = 0.9f, activatables = new List<Activatable>() },
                new ActivateBasedOnJamPercent.JamThreshold { jamPercent = 0.5f, activatables = new List<Activatable> { show } },
            };
            EngineLoop.RunFrames(1);
            percent.Activate();
            EngineLoop.RunFrames(1);
            Assert.True(reward.activeSelf);
        }

        // J8 tools: the save readers show another act's pref and our own in their text boxes, and the Mac save reader
        // lists the keys and values of the Unity plist files it opens.
        [Fact]
        public void SaveReadingToolsShowTheSavedPrefs()
        {
            var act2 = OtherProductFolder("LLOR The Scout Act II");
            LoadManagers();
            // The file is read when LoadPlayerPrefData runs, so it only has to exist by then, not
            // at LoadManagers.
            File.WriteAllText(Path.Combine(act2, "PlayerPrefs.json"), "{\"CHECKPOINT_SAVE_SCENE\":\"Act2_Marsh\"}");
            var external = Part<LoadExternalPlayPrefData>("External Pref");
            external.company = "ZalraFen";
            external.product = "LLOR The Scout Act II";
            external.keyName = "CHECKPOINT_SAVE_SCENE";
            external.displayData = Part<Text>("External Text");
            var local = Part<LoadSavedPrefToText>("Local Pref");
            local.saveKey = "Settings";
            local.textBox = Part<Text>("Local Text");
            PlayerPrefs.SetString("Settings", "<Settings MaxFPS=\"30\" />");
            EngineLoop.RunFrames(1);
            external.LoadPlayerPrefData();
            local.LoadInputData();
            Assert.Equal("Act2_Marsh", external.displayData.text);
            // The local reader puts "LOCAL DATA LOAD:" and a newline in front of the stored value.
            Assert.Equal("LOCAL DATA LOAD:\n<Settings MaxFPS=\"30\" />", local.textBox.text);

            // The Mac reader is run with dataDir as the working directory, so this folder is where
            // it looks for plist files.
            var saves = Directory.CreateDirectory(Path.Combine(dataDir, "Assets", "_Scripts", "ExternalGameSaves")).FullName;
            // Both files have the same content, so the log lines checked below show up whichever
            // file is read.
            foreach (var file in new[] { "unity.DefaultCompany.Redwall_Scout.plist", "test.plist" })
                File.WriteAllText(Path.Combine(saves, file), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>"
                    + "<key>CHECKPOINT_SAVE_SCENE</key><string>Act1_Camp</string><key>Jam</key><integer>300</integer></dict></plist>");
            var cwd = Directory.GetCurrentDirectory();
            var log = new StringWriter();
            var stdout = Console.Out;
            Directory.SetCurrentDirectory(dataDir);
            Console.SetOut(log);
            // Console.Out and the working directory are put back even if the reader throws, so
            // later tests see neither change.
            try { ReadMacGameSave.GetCurrentUserSave(); }
            finally { Console.SetOut(stdout); Directory.SetCurrentDirectory(cwd); }
            // Each key/value pair is logged with a "...." prefix.
            Assert.Contains("....CHECKPOINT_SAVE_SCENE: Act1_Camp", log.ToString());
            Assert.Contains("....Jam: 300", log.ToString());
        }

        static T Part<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

        // J16: SetLevelFlag counts a level flag up, ToggleEnabledWithLevelFlag opens the gate when it reaches its value,
        // and ActivateBasedOnFlagRequirementsMet fires the list for the number of level/persistent requirements met.
        [Fact]
        public void LevelAndPersistentFlagsDriveObjectsAndActivations()
        {
            LoadManagers();
            var count = Part<SetLevelFlag>("Lever");
            count.flagKey = "levers";
            count.setFlagMethod = SetLevelFlag.SetMethod.AddTo;
            count.newValue = 1;
            var gate = new GameObject("Gate");
            var toggle = Part<ToggleEnabledWithLevelFlag>("Gate Switch");
            toggle.flagKey = "levers";
            toggle.desiredValue = 2;
            toggle.objectsEnabledWhenKeyMatches = new List<GameObject> { gate };
            // This is an empty list rather than null; nothing is disabled when the key matches.
            toggle.objectsDisabledWhenKeyMatches = new List<GameObject>();
            var owl = Part<SetPersistentFlag>("Met Owl");
            owl.flagKey = "met_owl";
            owl.newValue = 1;
            var one = Part<SetLevelFlag>("One Met");
            one.flagKey = "met";
            one.newValue = 1;
            var two = Part<SetLevelFlag>("Two Met");
            two.flagKey = "met";
            two.newValue = 2;
            var check = Part<ActivateBasedOnFlagRequirementsMet>("Check");
            check.flagsRequirements = new List<FlagRequierment>
            {
                new FlagRequierment { flagType = FlagRequierment.FlagType.Level, key = "levers", comparisonType = FlagRequierment.ComparisonType.GreaterThanOrEqualTo, value = 2 },
                new FlagRequierment { flagType = FlagRequierment.FlagType.Persistent, key = "met_owl", comparisonType = FlagRequierment.ComparisonType.IsTrue },
            };
            check.requirementsToActivatablesAssociations = new List<ActivateBasedOnFlagRequirementsMet.NumFlagRequirementToActivatablesAssociator>
            {
                new ActivateBasedOnFlagRequirementsMet.NumFlagRequirementToActivatablesAssociator { numRequirementsMet = 1, activatables = new List<Activatable> { one } },
                new ActivateBasedOnFlagRequirementsMet.NumFlagRequirementToActivatablesAssociator { numRequirementsMet = 2, activatables = new List<Activatable> { two } },
            };
            EngineLoop.RunFrames(1);
            Assert.False(gate.activeSelf);

            // Two AddTo steps of 1 bring "levers" to 2, which equals desiredValue, so the gate is
            // enabled.
            count.Activate();
            count.Activate();
            Assert.True(gate.activeSelf);
            // Only the level requirement (levers ≥ 2) is met here, so the list for 1 requirement
            // sets "met" to 1.
            check.Activate();
            Assert.Equal(1, LevelManager.instance.GetLevelFlag("met"));
            owl.Activate();
            // With met_owl now true, both requirements are met and the list for 2 requirements
            // sets "met" to 2.
            check.Activate();
            Assert.Equal(2, LevelManager.instance.GetLevelFlag("met"));
            // A third AddTo makes "levers" 3, which no longer equals 2, so the gate is disabled
            // again.
            count.Activate();
            Assert.False(gate.activeSelf);
        }
    }
}
