using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its scene through the GameTest helpers and drives time only through
    /// EngineLoop, so every frame count and wait below is part of what is asserted.
    /// </summary>
    public class DialogTests : GameTest
    {
        /// <summary>
        /// The flag starts inactive, so its activeSelf turning true proves that the activatable
        /// holding it ran.
        /// </summary>
        static GameObject Flag(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Wraps the target in a SetActive SetObjectActiveStatus, so a follow-up firing shows as
        /// the flag switching on.
        /// </summary>
        static Activatable Sets(GameObject target)
        {
            var a = new GameObject("Set " + target.name).AddComponent<SetObjectActiveStatus>();
            a.myType = SetObjectActiveStatus.Type.SetActive;
            a.myGameObjects = new List<GameObject> { target };
            return a;
        }

        /// <summary>
        /// The release frame matters: without it the next call would see a held key instead of a
        /// fresh press.
        /// </summary>
        static void ContinueDialog()
        {
            InputFeed.Press("ContinueDialog");
            EngineLoop.RunFrames(1);
            InputFeed.Release("ContinueDialog");
            EngineLoop.RunFrames(1);
        }

        // J33: walking into the level's DialogTrigger plays the level's story from its chapter in the dialog box: the speakers'
        // lines (the level hears the action tag), a clicked response sets the story's variable, the line that reads it gives its
        // objective, and the dialog closes with dialogStarted/dialogStopped, the controls given back.
        [Fact]
        public void WalkingIntoTheLookoutPlaysTheLevelsStory()
        {
            var player = LevelScout().gameObject;
            var turned = Flag("Turned");
            var action = new GameObject("Lookout Turns").AddComponent<DialogActionActivator>();
            action.dialogAction = "LookoutTurns";
            action.myActivatables = new List<Activatable> { Sets(turned) };
            // The counters are hooked before the scout moves, so no start is missed and a second
            // start would show as 2.
            int started = 0, stopped = 0;
            DialogManager.dialogStarted += () => started++;
            DialogManager.dialogStopped += () => stopped++;
            var dm = Singleton<DialogManager>.instance;

            player.transform.position = new Vector3(0f, 0.05f, 6f);
            // Two frames let the trigger fire and the first line reach the box.
            EngineLoop.RunFrames(2);
            Assert.Equal(1, started);
            Assert.True(dm.message.gameObject.activeInHierarchy);
            Assert.Equal(("Lookout", "Halt! Who climbs to the camp at this hour?"), (dm.nPCLabel.text, dm.message.text));
            // The flag is already on at the first line, so the line's action tag reached the
            // DialogActionActivator as the line showed.
            Assert.True(turned.activeSelf);
            Assert.False(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            ContinueDialog();
            Assert.Equal(("Sophia", "Only me, back from the trail."), (dm.pCLabel.text, dm.message.text));
            ContinueDialog();
            ContinueDialog();
            // pCResponse holds one child per response, so the choice offers exactly two.
            Assert.Equal(2, dm.pCResponse.transform.childCount);
            Assert.True(UIScreen.Click("Yes, I will go."));
            // The frames give the click time to set the variable and let the story reach the line
            // that reads it.
            EngineLoop.RunFrames(4);
            Assert.Equal("Good. Take the path past the old mill to the ridge.", dm.message.text);
            Assert.Equal("Look at the smoke on the far ridge", Assert.Single(Singleton<JournalManager>.instance.GetObjectiveEntries()).objectiveText);
            // The objective has been given while the dialog is still open.
            Assert.Equal(0, stopped);

            ContinueDialog();
            // The dialog does not close on the last continue; stopped fires only after a delay
            // that 5.5 seconds covers.
            EngineLoop.RunSeconds(5.5f);
            Assert.Equal(1, stopped);
            Assert.False(dm.dialogIsShowing);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
        }

        // J34: a narrated line of the level's story shows as the level's subtitle, not in the dialog box, and gives the controls
        // back; the subtitle hides when the dialog ends.
        [Fact]
        public void NarratedLineShowsAsASubtitle()
        {
            LevelScout();
            var dm = Singleton<DialogManager>.instance;
            // The arguments are the knot and the stitch; this stitch's line is narrated.
            dm.StartStory("Lookout", "farewell", null);
            EngineLoop.RunFrames(2);
            var subtitles = Object.FindObjectOfType<SubtitleManager>();
            Assert.Equal("Lookout: Mind the owls on the way!", subtitles.subtitleText.text);
            Assert.True(subtitles.subtitleBackground.gameObject.activeSelf);
            Assert.False(dm.dialogAnimator.gameObject.activeSelf);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));

            // The subtitle times out within 5.5 seconds of the dialog ending.
            EngineLoop.RunSeconds(5.5f);
            Assert.Equal("", subtitles.subtitleText.text);
            Assert.False(subtitles.subtitleBackground.gameObject.activeSelf);
        }

        // J34: a narrated story whose first line is empty (tags alone) goes on to its next narrated line, which shows as the subtitle.
        [Fact]
        public void AnEmptyFirstNarratedLineGoesOnToTheNext()
        {
            LevelScout();
            // The first line has tags but empty text.
            var dm = PlayStory("Owls", "{ \"text\": \"\", \"tags\": [\"s=Lookout\", \"nar\"] }, "
                + "{ \"text\": \"Mind the owls on the way!\", \"tags\": [\"s=Lookout\", \"nar\"] }");
            EngineLoop.RunFrames(2);
            Assert.Equal("Lookout: Mind the owls on the way!", Object.FindObjectOfType<SubtitleManager>().subtitleText.text);
        }

        // J33, the plain dialog box: the scout stepping into a DialogTrigger with no chapter shows its text in the DialogBox, which
        // opens and closes with dialogStarted/dialogStopped; a second line while showing keeps it open for the full time.
        [Fact]
        public void TriggerWithoutAChapterShowsTheDialogBox()
        {
            var player = LevelScout().gameObject;
            var box = DialogBox.instance;
            int started = 0, stopped = 0;
            DialogBox.dialogStarted += () => started++;
            DialogBox.dialogStopped += () => stopped++;
            var trigger = new GameObject("Sign", typeof(BoxCollider)).AddComponent<DialogTrigger>();
            // As a trigger, the scout entering raises a trigger event instead of blocking.
            trigger.GetComponent<BoxCollider>().isTrigger = true;
            trigger.dialogText = "Camp ahead.";
            trigger.removeOnTrigger = true;
            trigger.onlyTrigger = true;
            trigger.transform.position = new Vector3(-3f, 0.5f, 0f);
            // With the scout elsewhere, two frames pass and started stays 0, so nothing fires
            // before entry.
            EngineLoop.RunFrames(2);
            Assert.Equal(0, started);

            player.transform.position = new Vector3(-3f, 0f, 0f);
            EngineLoop.RunFrames(2);
            Assert.True(box.dialogBoxRoot.activeSelf);
            Assert.Equal("Camp ahead.", box.dialogText.text);
            // With removeOnTrigger, the DialogTrigger component is gone after firing once.
            Assert.Null(trigger.GetComponent<DialogTrigger>());
            EngineLoop.RunSeconds(3f);
            // Timing: the box opens at 0 s and a new line comes at 3 s. It is still open at 5 s
            // and shut at 7.1 s. So the new line restarts a timer of more than 2 s and less than
            // 4.1 s, and it raises no second dialogStarted.
            box.NewDialog("Mind the owls.");
            EngineLoop.RunSeconds(2f);
            Assert.True(box.dialogBoxRoot.activeSelf);
            Assert.Equal(0, stopped);
            EngineLoop.RunSeconds(2.1f);
            Assert.False(box.dialogBoxRoot.activeSelf);
            // Closing also clears the box's text.
            Assert.Equal("", box.dialogText.text);
            Assert.Equal((1, 1), (started, stopped));
        }

        // J33, variables: a DialogSetVariable activated in the level sets the story's variable, and the story takes the branch that reads it.
        [Fact]
        public void SetVariableChangesTheStoryBranch()
        {
            LevelScout();
            var set = new GameObject("Set").AddComponent<DialogSetVariable>().With("inkVariable", "agreed").With("inkValue", "true");
            // One frame lets the new component start before it is activated.
            EngineLoop.RunFrames(1);
            set.Activate();
            Singleton<DialogManager>.instance.StartStory("Lookout", "answer", null);
            EngineLoop.RunFrames(1);
            Assert.Equal("Good. Take the path past the old mill to the ridge.", Singleton<DialogManager>.instance.message.text);
        }

        // A story of the test's own, in the Ink stand-in's format, loaded into the level's DialogManager and started at its knot.
        static DialogManager PlayStory(string knot, string lines, string variables = "")
        {
            var dm = Singleton<DialogManager>.instance;
            dm.LoadStory(new TextAsset("{ \"variables\": { " + variables + " }, \"knots\": { \"" + knot + "\": { \"stitches\": { \"default\": { \"lines\": [ " + lines + " ] } } } } }"));
            dm.StartStory(knot, "default", null);
            // Two frames put the first line on screen before the caller asserts.
            EngineLoop.RunFrames(2);
            return dm;
        }

        // J33, favour meter and titles: a line tagged fm_on shows the hearts for the story's Favor (3: full, half, empty) and the
        // story goes on; its ct= chapter title shows on screen, and a rem= reminder when the story reaches a choice, whose answer
        // raises Favor to 5 (full, full, half).
        [Fact]
        public void FavourMeterHeartsChapterTitleAndReminderShow()
        {
            LevelScout();
            var dm = PlayStory("Favour", "{ \"text\": \"You kept your word.\", \"tags\": [\"s=Lookout\", \"fm_on\", \"ct=The Far Ridge\"] }, "
                + "{ \"text\": \"Will you share the berries?\", \"tags\": [\"s=Lookout\", \"rem=The lookout is hungry\"] }, "
                + "{ \"choices\": [ { \"text\": \"Here, take them.\", \"lines\": [ { \"set\": { \"Favor\": 5 } } ] } ] }, "
                + "{ \"text\": \"Thank you, scout.\", \"tags\": [\"s=Lookout\"] }", "\"Favor\": 3");
            // Each heart reads "full" if its Full Heart child is active, else "half" if Half Heart
            // is, else "empty". Favor counts two per heart: 3 gives full half empty, 5 gives full
            // full half.
            string Hearts() => string.Join(" ", System.Array.ConvertAll(dm.health.GetComponentsInChildren<DialogGameHeart>(),
                h => h.transform.Find("Full Heart").gameObject.activeSelf ? "full" : h.transform.Find("Half Heart").gameObject.activeSelf ? "half" : "empty"));
            Assert.True(dm.health.activeInHierarchy);
            Assert.Equal("full half empty", Hearts());
            Assert.Equal("You kept your word.", dm.message.text);
            Assert.Contains("[Chapter Text] Chapter: The Far Ridge", UIScreen.ActiveTexts());
            // Two advances go past the first line and reach the choice, where the reminder shows.
            ContinueDialog();
            ContinueDialog();
            Assert.Contains("[Reminder Text] The lookout is hungry", UIScreen.ActiveTexts());
            Assert.True(UIScreen.Click("Here, take them."));
            EngineLoop.RunFrames(4);
            Assert.Equal("Thank you, scout.", dm.message.text);
            Assert.Equal("full full half", Hearts());
        }

        // J33, titles: a later story's ct= chapter title shows as well, after the first title has shown its time and gone.
        [Fact]
        public void ALaterChapterTitleShowsAfterTheFirstHasGone()
        {
            LevelScout();
            PlayStory("Camp", "{ \"text\": \"The camp wakes.\", \"tags\": [\"s=Lookout\", \"ct=The Camp\"] }");
            Assert.Contains("[Chapter Text] Chapter: The Camp", UIScreen.ActiveTexts());
            // Six seconds outlast the first chapter title's display time.
            EngineLoop.RunSeconds(6f);
            Assert.DoesNotContain("[Chapter Text] Chapter: The Camp", UIScreen.ActiveTexts());
            PlayStory("Ridge", "{ \"text\": \"Smoke on the ridge.\", \"tags\": [\"s=Lookout\", \"ct=The Far Ridge\"] }");
            Assert.Contains("[Chapter Text] Chapter: The Far Ridge", UIScreen.ActiveTexts());
        }

        // J33, J37, J38: one line's j, q and q_p tags make one objective with its journal text and popup; when the dialog ends its
        // toast shows, then the toast of the line that completes it.
        [Fact]
        public void OneLinesJournalObjectiveAndPopupMakeOneObjective()
        {
            LevelScout();
            // The q tag holds the objective number before the '|' and the objective text after it;
            // q_c completes that objective by number.
            PlayStory("Mill", "{ \"text\": \"The miller is gone.\", \"tags\": [\"s=Lookout\", \"j=The mill stands empty.\", \"q=102|Find the miller\", "
                + "\"q_p=The miller is missing\"] }, { \"text\": \"There he is.\", \"tags\": [\"s=PLAYER\", \"q_c=102\"] }");
            var entry = Assert.Single(Singleton<JournalManager>.instance.allEntries);
            // objetiveId is the member's name as spelled.
            Assert.Equal((102, "The mill stands empty.", "Find the miller", "The miller is missing"), (entry.objetiveId, entry.journalText, entry.objectiveText, entry.objectivePopupText));
            ContinueDialog();
            Assert.True(Singleton<JournalManager>.instance.allEntries[0].objectiveComplete);
            ContinueDialog();
            Assert.False(Singleton<DialogManager>.instance.dialogIsShowing);
            Assert.Contains("[Popup Text] The miller is missing", UIScreen.ActiveTexts());
            // The completion toast follows the first toast within 3 seconds.
            EngineLoop.RunSeconds(3f);
            Assert.Contains("[Popup Text] Completed: The miller is missing", UIScreen.ActiveTexts());
        }

        // J33, J38: a q tag without an objective number gives a journal entry only; the story goes on, and the objective that a
        // later line gives is still taken up and shows its icon.
        [Fact]
        public void ObjectiveTagWithoutANumberLeavesLaterObjectivesWorking()
        {
            LevelScout();
            // This q tag has no '|', so there is no number.
            var dm = PlayStory("Mill", "{ \"text\": \"Something is wrong at the mill.\", \"tags\": [\"s=Lookout\", \"q=Look around the mill\"] }, "
                + "{ \"text\": \"Go and look at the smoke.\", \"tags\": [\"s=Lookout\", \"q=101|Look at the smoke on the far ridge\"] }");
            Assert.Equal("Something is wrong at the mill.", dm.message.text);
            ContinueDialog();
            Assert.Equal("Go and look at the smoke.", dm.message.text);
            // Three frames let the ObjectiveManager take up objective 101.
            EngineLoop.RunFrames(3);
            var smoke = Singleton<ObjectiveManager>.instance.GetObjectiveById(101);
            Assert.True(smoke.GetActive());
            Assert.True(Assert.Single(smoke.objectiveData[0].iconPrefabs).gameObject.activeSelf);
        }

        // J34, cutscene subtitles: a timeline's subtitle clip shows its line in the scene's language while it plays.
        [Fact]
        public void TimelineSubtitleClipShowsItsLine()
        {
            LevelScout();
            var subtitles = SubtitleManager.instance;
            subtitles.levelSubtitles = new List<Subtitle> { new Subtitle { subtitleCode = "owl_01",
                languages = new List<Subtitle.Language> { new Subtitle.Language { subtext = "The owl stirs." } } } };
            var clip = ScriptableObject.CreateInstance<TimelineSubtitle>();
            clip.levelSubtitle = "owl_01";
            // With sets these serialized fields by name. The clip runs from 0.5 s to 1.5 s, so it
            // shows at 1 s after Play and is gone at 2 s. Start and duration are doubles, as
            // TimelineClip stores them.
            var track = ScriptableObject.CreateInstance<PlayableTrack>().With("m_Clips", new List<TimelineClip> {
                new TimelineClip().With("m_Start", 0.5).With("m_Duration", 1.0).With("m_Asset", clip) });
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>().With("m_Tracks", new List<TrackAsset> { track });
            var director = new GameObject("Cutscene").AddComponent<PlayableDirector>();
            director.playableAsset = timeline;
            // One frame lets the director initialise before Play.
            EngineLoop.RunFrames(1);

            director.Play();
            EngineLoop.RunSeconds(1f);
            Assert.Equal("The owl stirs.", subtitles.subtitleText.text);
            EngineLoop.RunSeconds(1f);
            Assert.Equal("", subtitles.subtitleText.text);
        }

        // J34, voiced lines: a PlayDialogList whose next line has lost its speaker stops the last speaker's animation and ends
        // with its follow-ups instead of playing that line.
        [Fact]
        public void DialogListEndsAtALineWithoutItsSpeaker()
        {
            LoadManagers();
            var wren = AITests.MakeAI<Refugee_AI>("Wren", Vector3.zero).GetComponent<Animator>();
            var done = Flag("Done");
            var list = new GameObject("Banter").AddComponent<PlayDialogList>();
            list.myDialogLines = new List<AudioInteractions> {
                new AudioInteractions { speaker = wren.gameObject, audioGroup = "WrenLine", animationType = AudioInteractions.AnimationType.Talk },
                new AudioInteractions { speaker = null, audioGroup = "PipLine", animationType = AudioInteractions.AnimationType.Laugh } };
            list.onFinishActivatables = new List<Activatable> { Sets(done) };
            EngineLoop.RunFrames(1);

            list.Activate();
            // Wren is talking at 0.5 s and has stopped by 2 s. PipLine never starts, and the
            // follow-ups still fire.
            EngineLoop.RunSeconds(0.5f);
            Assert.True(wren.GetBool("Talking"));
            EngineLoop.RunSeconds(1.5f);
            Assert.False(wren.GetBool("Talking"));
            Assert.False(DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("PipLine"));
            Assert.True(done.activeSelf);
        }

        // J34, voiced lines: a key through a KeyPressActivator plays a PlayDialogList: each line's sound group on its speaker
        // through MasterAudio with the speaker's talking animation, the next line when the sound ends, then the follow-ups.
        [Fact]
        public void DialogListPlaysItsLinesInTurnWithTheSpeakersAnimation()
        {
            LoadManagers();
            var wren = AITests.MakeAI<Refugee_AI>("Wren", Vector3.zero).GetComponent<Animator>();
            var pip = AITests.MakeAI<Refugee_AI>("Pip", new Vector3(2f, 0f, 0f)).GetComponent<Animator>();
            var done = Flag("Done");
            var list = new GameObject("Banter").AddComponent<PlayDialogList>();
            list.myDialogLines = new List<AudioInteractions> {
                new AudioInteractions { speaker = wren.gameObject, audioGroup = "WrenLine", animationType = AudioInteractions.AnimationType.Talk },
                new AudioInteractions { speaker = pip.gameObject, audioGroup = "PipLine", animationType = AudioInteractions.AnimationType.Laugh } };
            list.onFinishActivatables = new List<Activatable> { Sets(done) };
            var keys = new GameObject("Keys").AddComponent<KeyPressActivator>();
            keys.myKey = KeyCode.G;
            keys.myActivatables = new List<Activatable> { list };
            EngineLoop.RunFrames(1);

            // The key is held for one frame only, so a single activation is expected.
            Input.SetKey(KeyCode.G, true);
            EngineLoop.RunFrames(1);
            Input.SetKey(KeyCode.G, false);
            EngineLoop.RunSeconds(0.5f);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("WrenLine"));
            Assert.True(wren.GetBool("Talking"));
            // By 1.3 s Wren's sound has ended. Wren's Talking bool is cleared and Pip's Laugh line
            // sets Laughing.
            EngineLoop.RunSeconds(0.8f);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("PipLine"));
            Assert.False(wren.GetBool("Talking"));
            Assert.True(pip.GetBool("Laughing"));
            // The follow-ups wait for the last line, so Done stays off until Pip's sound ends.
            Assert.False(done.activeSelf);
            EngineLoop.RunSeconds(1f);
            Assert.False(pip.GetBool("Laughing"));
            Assert.True(done.activeSelf);
        }
    }
}
