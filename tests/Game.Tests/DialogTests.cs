using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DialogTests : GameTest
    {
        const string Story = @"{ ""variables"": { ""met_owl"": false },
          ""knots"": { ""Intro"": { ""stitches"": { ""default"": { ""lines"": [
            { ""text"": ""Hello, scout."", ""tags"": [""s=Owl"", ""act=wave""] },
            { ""choices"": [ { ""text"": ""Yes"", ""lines"": [ { ""set"": { ""met_owl"": true } }, { ""text"": ""Good."" } ] },
                             { ""text"": ""No"", ""divert"": ""END"" } ] } ] } } } } }";

        static GameObject Flag(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static Activatable Sets(GameObject target)
        {
            var a = new GameObject("Set " + target.name).AddComponent<SetObjectActiveStatus>();
            a.myType = SetObjectActiveStatus.Type.SetActive;
            a.myGameObjects = new List<GameObject> { target };
            return a;
        }

        // The level holds a DialogTrigger, an action activator and a variable observer; the dialog manager holds the level's story.
        static void Level(GameObject waved, GameObject met, GameObject chose)
        {
            var trigger = new GameObject("Owl Trigger");
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            trigger.AddComponent<DialogTrigger>().With("inkChapter", "Intro");
            var action = new GameObject("Wave").AddComponent<DialogActionActivator>();
            action.dialogAction = "wave";
            action.myActivatables = new List<Activatable> { Sets(waved) };
            new GameObject("Choice Made").AddComponent<DialogChoiceActivator>().myActivatables = new List<Activatable> { Sets(chose) };
            new GameObject("Observer").AddComponent<DialogObserveVariable>()
                .With("myVariable", "met_owl").With("varType", DialogManager.VariableType.boolean)
                .With("testBool", true).With("myActivation", Sets(met));
        }

        // J33: walking into a DialogTrigger starts the level's story at its chapter; a line, its tags, a clicked choice,
        // a variable seen by an observer, and the dialog opens and closes with dialogStarted/dialogStopped.
        [Fact]
        public void TriggerPlaysTheStoryThroughAChoice()
        {
            LoadManagers();
            var dm = Singleton<DialogManager>.instance;
            dm.With("sceneInkAssociations", new List<SceneInkDialogAssociation> {
                new SceneInkDialogAssociation { scene = "Owl Level", defaultInk = new TextAsset(Story) } });
            GameObject waved = null, met = null, chose = null;
            SceneManager.Register("Owl Level", () => Level(waved = Flag("Waved"), met = Flag("Met"), chose = Flag("Chose")));
            SceneManager.LoadScene("Owl Level");
            EngineLoop.RunFrames(2);
            var choice = new GameObject("Choice", typeof(Button), typeof(DialogChoice));
            choice.GetComponent<DialogChoice>().choiceText = new GameObject("Text", typeof(Text)).GetComponent<Text>();
            choice.GetComponent<DialogChoice>().choiceText.transform.SetParent(choice.transform, false);
            dm.choicePrefab = choice;
            int started = 0, stopped = 0;
            DialogManager.dialogStarted += () => started++;
            DialogManager.dialogStopped += () => stopped++;

            var player = new GameObject("Player", typeof(Rigidbody), typeof(CapsuleCollider)) { tag = "Player" };
            EngineLoop.RunFrames(2);
            Assert.Equal(1, started);
            Assert.Equal("Hello, scout.", dm.message.text);
            Assert.Equal("Owl", dm.currentSpeakerName);
            Assert.True(waved.activeSelf);
            Assert.True(dm.dialogIsShowing);

            EngineLoop.RunSeconds(5.5f);
            Assert.Equal(2, dm.pCResponse.transform.childCount);
            dm.pCResponse.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(4);
            Assert.Equal("Good.", dm.message.text);
            Assert.True(met.activeSelf);
            Assert.True(chose.activeSelf);
            Assert.Equal(0, stopped);

            EngineLoop.RunSeconds(5.5f);
            Assert.Equal(1, stopped);
            Assert.False(dm.dialogIsShowing);
        }
        // J34: the level's story starts on load; a narration line of it shows as a subtitle (no dialog box), its stinger plays through the
        // NarrationManager; the subtitle hides when the dialog ends.
        [Fact]
        public void NarrationLineShowsASubtitleAndPlaysItsStinger()
        {
            LoadManagers();
            var stinger = AudioClip.Create("owl_01", 44100, 1, 44100, false);
            Resources.Register("Dialog/Owl/owl_01", stinger);
            Singleton<DialogManager>.instance.With("sceneInkAssociations", new List<SceneInkDialogAssociation> {
                new SceneInkDialogAssociation { scene = "Owl Level", dialogPath = "Dialog/Owl/", defaultInk = new TextAsset(
                    @"{ ""knots"": { ""Night"": { ""stitches"": { ""hark"": { ""lines"": [
                      { ""text"": ""Hark."", ""tags"": [""s=Owl"", ""nar"", ""st=owl_01|sting""] } ] } } } } }") } });
            SubtitleManager subtitles = null;
            SceneManager.Register("Owl Level", () =>
            {
                subtitles = new GameObject("Subtitles").AddComponent<SubtitleManager>();
                subtitles.subtitleText = new GameObject("Text").AddComponent<Text>();
                subtitles.subtitleBackground = new GameObject("Background").AddComponent<Image>();
                subtitles.subtitleBackground.gameObject.SetActive(false);
                new GameObject("Start").AddComponent<DialogStartOnStoryLoad>().With("inkChapter", "Night").With("inkParagraph", "hark");
            });
            SceneManager.LoadScene("Owl Level");
            EngineLoop.RunFrames(3);
            Assert.Equal("Owl: Hark.", subtitles.subtitleText.text);
            Assert.True(subtitles.subtitleBackground.gameObject.activeSelf);
            Assert.False(Singleton<DialogManager>.instance.dialogAnimator.gameObject.activeSelf);
            Assert.Same(stinger, Singleton<NarrationManager>.instance.theSource.clip);
            Assert.True(Singleton<NarrationManager>.instance.theSource.isPlaying);

            EngineLoop.RunSeconds(5.5f);
            Assert.Equal("", subtitles.subtitleText.text);
            Assert.False(subtitles.subtitleBackground.gameObject.activeSelf);
        }
        // J33, the plain dialog box: a DialogTrigger with no chapter shows its text in the DialogBox, which opens and
        // closes with dialogStarted/dialogStopped; a second line while showing keeps it open for the full time.
        [Fact]
        public void TriggerWithoutAChapterShowsTheDialogBox()
        {
            LoadManagers();
            var box = DialogBox.instance;
            int started = 0, stopped = 0;
            DialogBox.dialogStarted += () => started++;
            DialogBox.dialogStopped += () => stopped++;
            var trigger = new GameObject("Sign", typeof(BoxCollider)).AddComponent<DialogTrigger>();
            trigger.GetComponent<BoxCollider>().isTrigger = true;
            trigger.dialogText = "Camp ahead.";
            trigger.removeOnTrigger = true;
            trigger.onlyTrigger = true;

            new GameObject("Player", typeof(Rigidbody), typeof(CapsuleCollider)) { tag = "Player" };
            EngineLoop.RunFrames(2);
            Assert.True(box.dialogBoxRoot.activeSelf);
            Assert.Equal("Camp ahead.", box.dialogText.text);
            Assert.Null(trigger.GetComponent<DialogTrigger>());
            EngineLoop.RunSeconds(3f);
            box.NewDialog("Mind the owls.");
            EngineLoop.RunSeconds(2f);
            Assert.True(box.dialogBoxRoot.activeSelf);
            Assert.Equal(0, stopped);
            EngineLoop.RunSeconds(2.1f);
            Assert.False(box.dialogBoxRoot.activeSelf);
            Assert.Equal("", box.dialogText.text);
            Assert.Equal((1, 1), (started, stopped));
        }
        // J33, variables: a DialogSetVariable activated in the level changes which line the story takes.
        [Fact]
        public void SetVariableChangesTheStoryBranch()
        {
            LoadManagers();
            var dm = Singleton<DialogManager>.instance;
            dm.With("sceneInkAssociations", new List<SceneInkDialogAssociation> { new SceneInkDialogAssociation { scene = "Owl Level",
                defaultInk = new TextAsset(@"{ ""variables"": { ""met_owl"": false }, ""knots"": { ""Gate"": { ""stitches"": { ""default"": { ""lines"": [
                    { ""if"": { ""met_owl"": true }, ""text"": ""Welcome back."" }, { ""if"": { ""met_owl"": false }, ""text"": ""Who goes there?"" } ] } } } } }") } });
            SceneManager.Register("Owl Level", () => { });
            SceneManager.LoadScene("Owl Level");
            EngineLoop.RunFrames(2);
            var set = new GameObject("Set").AddComponent<DialogSetVariable>().With("inkVariable", "met_owl").With("inkValue", "true");
            EngineLoop.RunFrames(1);
            set.Activate();
            EngineLoop.RunFrames(1);
            dm.StartStory("Gate");
            EngineLoop.RunFrames(1);
            Assert.Equal("Welcome back.", dm.message.text);
        }
        // J34, cutscene subtitles: a timeline's subtitle clip shows its line in the scene's language while it plays.
        [Fact]
        public void TimelineSubtitleClipShowsItsLine()
        {
            var subtitles = new GameObject("Subtitles").AddComponent<SubtitleManager>();
            subtitles.subtitleText = new GameObject("Text").AddComponent<Text>();
            subtitles.levelSubtitles = new List<Subtitle> { new Subtitle { subtitleCode = "owl_01",
                languages = new List<Subtitle.Language> { new Subtitle.Language { subtext = "The owl stirs." } } } };
            var clip = ScriptableObject.CreateInstance<TimelineSubtitle>();
            clip.levelSubtitle = "owl_01";
            var track = ScriptableObject.CreateInstance<PlayableTrack>().With("m_Clips", new List<TimelineClip> {
                new TimelineClip().With("m_Start", 0.5).With("m_Duration", 1.0).With("m_Asset", clip) });
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>().With("m_Tracks", new List<TrackAsset> { track });
            var director = new GameObject("Cutscene").AddComponent<PlayableDirector>();
            director.playableAsset = timeline;
            EngineLoop.RunFrames(1);

            director.Play();
            EngineLoop.RunSeconds(1f);
            Assert.Equal("The owl stirs.", subtitles.subtitleText.text);
            EngineLoop.RunSeconds(1f);
            Assert.Equal("", subtitles.subtitleText.text);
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

            Input.SetKey(KeyCode.G, true);
            EngineLoop.RunFrames(1);
            Input.SetKey(KeyCode.G, false);
            EngineLoop.RunSeconds(0.5f);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("WrenLine"));
            Assert.True(wren.GetBool("Talking"));
            EngineLoop.RunSeconds(0.8f);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("PipLine"));
            Assert.False(wren.GetBool("Talking"));
            Assert.True(pip.GetBool("Laughing"));
            Assert.False(done.activeSelf);
            EngineLoop.RunSeconds(1f);
            Assert.False(pip.GetBool("Laughing"));
            Assert.True(done.activeSelf);
        }
    }
}
