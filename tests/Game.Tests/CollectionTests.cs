using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CollectionTests : GameTest
    {
        // J35: the player opens a container: its menu lists the items; clicking one takes it, the menu's Take All button moves
        // the rest to the player's inventory and closes it; an activatable takes an item back.
        [Fact]
        public void ContainerItemsGoToThePlayerInventory()
        {
            var player = LevelScout().gameObject;
            var chest = new GameObject("Chest", typeof(BoxCollider)).AddComponent<Container>();
            chest.contents = new List<Item> {
                new Item { name = "Berries", type = Item.ItemType.Resource_Food, amount = 2 },
                new Item { name = "Key", type = Item.ItemType.None } };
            EngineLoop.RunFrames(1);
            var containers = Singleton<ContainerInventory>.instance;
            var inventory = Singleton<PlayerInventory>.instance;

            chest.Interact(player);
            Assert.True(chest.open);
            var listed = containers.containerContentsItemList.GetComponentsInChildren<ItemListing>();
            // Listing order follows the order of contents.
            Assert.Equal(new[] { "Berries", "Key" }, System.Array.ConvertAll(listed, l => l.itemNameLabel.text));
            // Clicking a listing takes only that item; Berries stay behind for Take All.
            Assert.True(UIScreen.Click("Key"));
            Assert.Equal("Key", Assert.Single(inventory.playerInventory).name);
            Assert.True(UIScreen.Click("Take All"));
            Assert.True(chest.IsEmpty());
            // Food adds its amount (2) to playerFood instead of entering playerInventory, which
            // still holds only the Key.
            Assert.Equal(2, inventory.playerFood);
            Assert.Equal("Key", Assert.Single(inventory.playerInventory).name);
            Assert.False(containers.myMainObject.activeSelf);

            var takeKey = new GameObject("Take Key").AddComponent<AddRemoveItemsPlayer>();
            takeKey.myActions = new List<AddRemoveItemsPlayer.AddRemoveAction> {
                new AddRemoveItemsPlayer.AddRemoveAction { myItem = new Item { name = "Key" }, myType = AddRemoveItemsPlayer.AddRemoveType.Remove } };
            EngineLoop.RunFrames(1);
            takeKey.Activate();
            EngineLoop.RunFrames(1);
            Assert.Empty(inventory.playerInventory);
        }

        static T Doc<T>(string title, DocumentType type) where T : DocumentObj
        {
            // CreateInstance compiles here only because DocumentObj is a ScriptableObject, and
            // such objects are made this way rather than with new.
            var doc = ScriptableObject.CreateInstance<T>();
            doc.title = title;
            doc.documentType = type;
            return doc;
        }

        // A lore page on the ground, picked up through its interactable: the pickup registers it in the level.
        static PickupDocument LorePage(GameObject model)
        {
            var pickup = new GameObject("Lore Page").AddComponent<PickupDocument>();
            pickup.myDocument = Doc<DocumentObj>("The Old Mill", DocumentType.Lore);
            pickup.modelGameObject = model;
            // Interacting runs the pickup through this interactable's list, and the pickup keeps
            // the interactable so it can hide it too.
            var interactable = new GameObject("Page Interact").AddComponent<ActivateActivatable>();
            interactable.myActivatables = new List<Activatable> { pickup };
            pickup.pickupInteractable = interactable;
            return pickup;
        }

        // J36: a document picked up is registered, collected, saved with the persistent data and restored in a new run;
        // mail taken from a mailbox goes to the mail bag and a mailbox at its destination marks it delivered.
        [Fact]
        public void DocumentsAndMailAreCollectedSavedAndRestored()
        {
            var player = LevelScout().gameObject;
            var model = new GameObject("Page Model");
            var page = LorePage(model);
            // Two frames let the page register before the level count is read.
            EngineLoop.RunFrames(2);
            var documents = Singleton<PlayerDocumentManager>.instance;
            Assert.Equal(1, documents.NumLoreInLevel());
            page.pickupInteractable.Interact(player);
            EngineLoop.RunFrames(1);
            Assert.Equal(1, documents.NumLoreCollectedInLevel());
            Assert.False(model.activeSelf);

            var mailbox = new GameObject("Mailbox").AddComponent<MailBox>();
            mailbox.outgoingMail = new List<MailObj> { Doc<MailObj>("To Hilltop", DocumentType.Mail) };
            var destination = new GameObject("Hilltop Box").AddComponent<MailBox>();
            destination.outgoingMail = new List<MailObj> { Doc<MailObj>("Reply", DocumentType.Mail) };
            EngineLoop.RunFrames(1);
            mailbox.Interact(player);
            // Taken mail stays undelivered until a box at its destination is used.
            Assert.False(Assert.Single(documents.mailItems).hasBeenDelivered);
            destination.Interact(player);
            // Using the destination box both delivers "To Hilltop" and hands over its own "Reply",
            // giving 2.
            Assert.Equal(2, documents.mailItems.Count);
            Assert.True(documents.mailItems.Find(m => m.title == "To Hilltop").hasBeenDelivered);

            Singleton<SaveManager>.instance.SavePersistentThings();
            EngineLoop.RunSeconds(1f);
            // Reset starts a new run that is rebuilt from scratch, so only what the save kept can
            // make the new page count as collected.
            EngineLoop.Reset();
            LevelScout();
            model = new GameObject("Page Model");
            page = LorePage(model);
            EngineLoop.RunFrames(3);
            Assert.True(Singleton<PlayerDocumentManager>.instance.IsDocumentCollected(page.myDocument));
            Assert.Equal(2, Singleton<PlayerDocumentManager>.instance.mailItems.Count);
            Assert.False(model.activeSelf);
            // A collected page hides both its model and its interactable.
            Assert.False(page.pickupInteractable.gameObject.activeSelf);
        }

        // J36, J37: each document picked up pops its toast ("Document found: ...") on screen in turn; the toast animator on the
        // notebook takes each off the queue as its clip ends, and goes back to Hidden when none is left.
        [Fact]
        public void DocumentToastsShowInTurnUntilTheQueueIsEmpty()
        {
            var player = LevelScout().gameObject;
            var mill = LorePage(new GameObject("Page Model"));
            var ridge = LorePage(new GameObject("Second Page Model"));
            ridge.myDocument = Doc<DocumentObj>("The Far Ridge", DocumentType.Lore);
            EngineLoop.RunFrames(2);
            // The animator's PopupStack integer tracks the toast queue: 1 for one toast, back to 0
            // when the queue is empty.
            var toast = Singleton<NotebookManager>.instance.toastAnimator;

            mill.pickupInteractable.Interact(player);
            // Both pickups happen in the same frame, so the second toast waits behind the first,
            // and each is given 3 s.
            ridge.pickupInteractable.Interact(player);
            EngineLoop.RunFrames(3);
            Assert.Contains("[Popup Text] Document found: The Old Mill", UIScreen.ActiveTexts());
            Assert.True(toast.GetCurrentAnimatorStateInfo(0).IsName("Showing"));
            EngineLoop.RunSeconds(3f);
            Assert.Contains("[Popup Text] Document found: The Far Ridge", UIScreen.ActiveTexts());
            EngineLoop.RunSeconds(3f);
            Assert.True(toast.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
            Assert.Equal(0, toast.GetInteger("PopupStack"));
        }

        /// <summary>
        /// Each call is one held frame then a release, so repeated calls never read as a held
        /// button.
        /// </summary>
        static void Press(string action)
        {
            InputFeed.Press(action);
            EngineLoop.RunFrames(1);
            InputFeed.Release(action);
            EngineLoop.RunFrames(5);
        }

        // J37: an objective given (as the story's q tag gives it) pops a toast; the objectives key opens the notebook on the
        // Objectives page, which shows it; the biographies key turns to the scouts' biographies, where a click opens one and a
        // card click focuses that card; the notebook stays open until Back closes the biography, then the notebook key closes it.
        [Fact]
        public void NotebookKeysOpenTheObjectivesPageAndClose()
        {
            LevelScout();
            var notebook = Singleton<NotebookManager>.instance;
            Singleton<ObjectiveManager>.instance.AddObjective("", "101|Find the owl in the old mill", "New objective");
            EngineLoop.RunFrames(3);
            Assert.Equal(1, notebook.toastAnimator.GetInteger("PopupStack"));

            Press("ToggleObjectivesPanel");
            // An alpha of 1 is how these tests read the notebook as open, and movement is off
            // while it is.
            Assert.Equal(1f, notebook.mainCanvasGroup.alpha);
            Assert.True(notebook.panels.IsPanelActive("ObjectivesPanel"));
            Assert.Contains("[Objective Text] Find the owl in the old mill", UIScreen.ActiveTexts());
            Assert.False(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));

            Press("ToggleBiographiesPanel");
            Assert.Contains("[Biography Entry Text] Sophia\nRyemaid", UIScreen.ActiveTexts());
            Assert.Contains("[Biography Entry Text] Liam\nRivermouse", UIScreen.ActiveTexts());
            Assert.True(UIScreen.Click("Sophia Ryemaid"));
            Assert.Contains("[Biography Name] Sophia Ryemaid", UIScreen.ActiveTexts());
            Assert.Contains("[Biography Text] A scout of the hilltop camp, with the keenest nose among the mice.", UIScreen.ActiveTexts());
            var details = Object.FindObjectOfType<BiographyDetailsUI>();
            Assert.True(UIScreen.Click("Love Language Card"));
            Assert.Equal(notebook.qualityTimeSprite, details.focusedCardImage.sprite);
            // With a biography open, the notebook key leaves the notebook open; Back has to come
            // first.
            Press("ToggleNotebook");
            Assert.Equal(1f, notebook.mainCanvasGroup.alpha);
            Assert.True(UIScreen.Click("Back"));
            Assert.DoesNotContain("[Biography Name] Sophia Ryemaid", UIScreen.ActiveTexts());

            Press("ToggleNotebook");
            Assert.Equal(0f, notebook.mainCanvasGroup.alpha);
            // Closing the notebook gives movement back.
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
        }

        // J38: the objective that the lookout's story gives shows its icon on its first stage's marker, the old mill; passing
        // the mill advances it to the far ridge's marker; the scout's line at the ridge completes it, hiding the icons, and counts it.
        [Fact]
        public void ObjectiveIconsFollowTheStagesUntilComplete()
        {
            var scout = LevelScout().transform;
            var objectives = Singleton<ObjectiveManager>.instance;
            var smoke = objectives.GetObjectiveById(101);
            // The lookout's story starts at z 6; the three continues and the Yes choice accept the
            // objective.
            scout.position = new Vector3(0f, 0.05f, 6f);
            EngineLoop.RunFrames(2);
            for (int line = 0; line < 3; line++) Press("ContinueDialog");
            Assert.True(UIScreen.Click("Yes, I will go."));
            EngineLoop.RunFrames(4);
            var first = Assert.Single(smoke.objectiveData[0].iconPrefabs);
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal("Old Mill Marker", first.myTargetTransform.name);

            // Moving to z 12 passes the mill: stage 0's icon goes and stage 1's appears over the
            // ridge marker.
            scout.position = new Vector3(0f, 0.05f, 12f);
            EngineLoop.RunFrames(2);
            Assert.False(first.gameObject.activeSelf);
            var second = Assert.Single(smoke.objectiveData[1].iconPrefabs);
            Assert.True(second.gameObject.activeSelf);
            Assert.Equal("Far Ridge Marker", second.myTargetTransform.name);

            Press("ContinueDialog");
            EngineLoop.RunSeconds(5.5f);
            scout.position = new Vector3(0f, 0.05f, 20f);
            EngineLoop.RunFrames(2);
            Assert.False(second.gameObject.activeSelf);
            Assert.Equal(1, objectives.numMainObjectivesCompletedInLevel);
        }

        // J38 (J22): a wayglass target that marks its spot when it is observed puts the objective manager's wayglass icon over it,
        // on the screen, for its time; then the icon goes.
        [Fact]
        public void ObservedWayglassTargetShowsItsIconForItsTime()
        {
            LevelScout();
            var target = new GameObject("Far Tower").AddComponent<WayglassTarget>();
            target.transform.position = new Vector3(0f, 3f, 30f);
            target.markLocationOnInteractTime = 2f;
            EngineLoop.RunFrames(2);
            target.WayglassInteract();
            EngineLoop.RunFrames(2);
            var icon = Singleton<ObjectiveManager>.instance.wayglassObjectiveData.icon;
            Assert.True(icon.gameObject.activeInHierarchy);
            Assert.Equal(target.transform, icon.myTargetTransform);
            // The icon sits in screen space, at the target's world position as Camera.main
            // projects it.
            Assert.Equal(Camera.main.WorldToScreenPoint(target.transform.position), icon.transform.position);
            // markLocationOnInteractTime is 2, so after 2 s the icon is gone.
            EngineLoop.RunSeconds(2f);
            Assert.False(icon.gameObject.activeSelf);
        }

        static ActivatableAchievement Unlocks(Achievement.Type type)
        {
            var a = new GameObject(type + " Achievement").AddComponent<ActivatableAchievement>();
            a.myAchievement = type;
            return a;
        }

        // J39 (no Steam): a perfect run unlocks its achievement, a spoiled one does not; a multi-step achievement
        // unlocks when its last step is done; a tracked stat stops at its maximum.
        [Fact]
        public void AchievementsUnlockFromRunsStepsAndStats()
        {
            LevelScout();
            var achievements = Singleton<AchievementManager>.instance;
            var perfect = new GameObject("Perfect Run").AddComponent<PerfectRunMonitor>();
            perfect.successActivatables = new List<Activatable> { Unlocks(Achievement.Type.Some_Shortcut) };
            perfect.failureActivatables = new List<Activatable> { Unlocks(Achievement.Type.The_Beaconing) };
            var steps = new GameObject("Glamping Steps").AddComponent<MultiStepAchievement>();
            steps.achievement = Achievement.Type.Glamping;
            steps.mySteps = new List<MultiStepAchievement.Step> { new MultiStepAchievement.Step("tent"), new MultiStepAchievement.Step("fire") };
            EngineLoop.RunFrames(1);

            perfect.StartRun();
            // A run failed before Activate picks the failure list. The next StartRun clears that,
            // so the second Activate picks success.
            perfect.FailRun();
            perfect.Activate();
            EngineLoop.RunFrames(1);
            Assert.False(achievements.GetAchievementStatus(Achievement.Type.Some_Shortcut));
            Assert.True(achievements.GetAchievementStatus(Achievement.Type.The_Beaconing));
            perfect.StartRun();
            perfect.Activate();
            EngineLoop.RunFrames(1);
            Assert.True(achievements.GetAchievementStatus(Achievement.Type.Some_Shortcut));

            // Steps are found by name; one of the two done is not enough.
            steps.UpdateStepByName("tent", true);
            Assert.False(achievements.GetAchievementStatus(Achievement.Type.Glamping));
            steps.UpdateStepByName("fire", true);
            Assert.True(achievements.GetAchievementStatus(Achievement.Type.Glamping));

            // 30 + 30 = 60, held at the stat's maximum of 40. trackedStats is private, so it is
            // read through SerializedFields.
            achievements.IncrementStatValue(TrackedStat.Stat.boats_destroyed, 30);
            achievements.IncrementStatValue(TrackedStat.Stat.boats_destroyed, 30);
            var stats = (List<TrackedStat>)SerializedFields.Get(achievements, "trackedStats");
            Assert.Equal(40, stats.Find(t => t.stat == TrackedStat.Stat.boats_destroyed).intValue);
        }

        // J39, slingshot hits: each refugee that the achievement names, hit (as a thrown stone's hit reports it), is a step of
        // Slingshot_Shenanigans; a hit on anyone else counts for nothing; the ninth named refugee hit unlocks it.
        [Fact]
        public void HittingEveryNamedRefugeeWithTheSlingshotUnlocksItsAchievement()
        {
            LevelScout();
            var achievements = Singleton<AchievementManager>.instance;
            var named = new[] { "Coyle", "Fraybie", "Laban", "Robin", "Rootsworth", "Tussa", "Ichabod", "Belladora" };
            // These are eight names. The ninth, Dorabella, completes the set, while Sophia between
            // them adds nothing.
            foreach (var npc in named) achievements.NPCHitWithSlingshot(npc);
            achievements.NPCHitWithSlingshot("Sophia");
            Assert.False(achievements.GetAchievementStatus(Achievement.Type.Slingshot_Shenanigans));
            achievements.NPCHitWithSlingshot("Dorabella");
            Assert.True(achievements.GetAchievementStatus(Achievement.Type.Slingshot_Shenanigans));
        }

        static PickupJam Jam(int id)
        {
            // The director is given a blank TimelineAsset to play, and JamCollected is called by
            // hand below.
            var jam = new GameObject("Jam " + id, typeof(BoxCollider), typeof(PlayableDirector)).AddComponent<PickupJam>();
            jam.jamID = id;
            jam.myInteractionCollider = jam.GetComponent<BoxCollider>();
            jam.myTimelineDirector = jam.GetComponent<PlayableDirector>();
            jam.myTimelineDirector.playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
            return jam;
        }

        // J40: jam picked up counts in the progression and raises the coat rank to silver, then gold, which the scout's coat
        // wears; the score sheet keeps the level's best time.
        [Fact]
        public void JamRaisesTheCoatRankAndTheScoreSheetKeepsTheBestTime()
        {
            LevelScout();
            var ranks = Singleton<RankManager>.instance;
            var first = Jam(101);
            var second = Jam(102);
            var scores = Singleton<ScoreSheetManager>.instance;
            EngineLoop.RunFrames(1);
            scores.StartLevel();
            // Two jams give 200, so each counts 100.
            Assert.Equal(200, Singleton<ProgressionManager>.instance.numJamInLevel);

            first.JamCollected(); // the signal at the end of the pickup's timeline
            // 100 of 200 already gives Silver; all 200 gives Gold.
            Assert.Equal(RankManager.PlayerRank.Silver, ranks.liamCoatRank);
            second.JamCollected();
            Assert.Equal(200, Singleton<ProgressionManager>.instance.numJamCollectedInLevel);
            Assert.Equal(RankManager.PlayerRank.Gold, ranks.sophiaCoatRank);
            var coat = ((PlayerMovement_Scout)Singleton<PlayerManager>.instance.playerMovement).myCoatObject;
            Assert.Equal(new[] { "bronze Uniform Sophia", "gold Uniform Sophia" }, coat.sharedMaterials.Select(m => m.name)); // the satchel, the coat

            EngineLoop.RunSeconds(2f);
            scores.ShowScoreScreen();
            // About 2 s pass between StartLevel and the score screen, so the stored best time must
            // land between 1.9 and 2.2. The key is built from the scene.
            Assert.InRange(PlayerPrefs.GetFloat("BestTime_" + Scenes.Level, -1f), 1.9f, 2.2f);
        }

        // J40: the lookout's score-sheet story gives Sophia the gold stealth coat (act=ScoreSheet_Stealth_Gold, then act=AcceptRank
        // as she takes it) through the level's PlayerUpgradeFromInkAction and its UpdateGear; her coat wears it.
        [Fact]
        public void TheScoreSheetStoryGivesSophiaTheGoldCoat()
        {
            LevelScout(PlayerManager.Character.Sophia);
            var reward = new GameObject("Score Sheet Reward");
            var gear = reward.AddComponent<UpdateGear>();
            var upgrade = reward.AddComponent<PlayerUpgradeFromInkAction>();
            upgrade.myUpdateGear = gear;
            upgrade.myActivatables = new List<Activatable> { gear };
            EngineLoop.RunFrames(1);

            Singleton<DialogManager>.instance.StartStory("ScoreSheet", null);
            EngineLoop.RunFrames(2);
            Press("ContinueDialog");
            Assert.Equal(RankManager.PlayerRank.Gold, Singleton<RankManager>.instance.sophiaCoatRank);
            var coat = ((PlayerMovement_Scout)Singleton<PlayerManager>.instance.playerMovement).myCoatObject;
            // Index 1 of the coat's materials is the coat; index 0 is the satchel.
            Assert.Equal("gold Uniform Sophia", coat.sharedMaterials[1].name);
        }

        // J40: an UpdateGear activatable giving Sophia the silver hat shows it on her as she plays; Liam's hat rank stays bronze.
        [Fact]
        public void SophiasSilverHatShowsOnHer()
        {
            var scout = LevelScout(PlayerManager.Character.Sophia);
            var gear = new GameObject("Hat Reward").AddComponent<UpdateGear>();
            // Only Sophia's hat changes; Liam's stays at its Bronze start.
            gear.gearToSet = new List<RankChange> { new RankChange(PlayerManager.Character.Sophia, RankChange.Gear.Hat, RankManager.PlayerRank.Silver) };
            EngineLoop.RunFrames(1);
            Assert.False(scout.mySilverHat.activeSelf);

            gear.Activate();
            Assert.Equal(RankManager.PlayerRank.Silver, Singleton<RankManager>.instance.sophiaHatRank);
            Assert.Equal(RankManager.PlayerRank.Bronze, Singleton<RankManager>.instance.liamHatRank);
            Assert.True(scout.mySilverHat.activeSelf);
            Assert.False(scout.myGoldHat.activeSelf);
        }

        // J41: the notebook shows the level's map; passing the old mill reveals its area, which survives the notebook's save and
        // load; a geocache of the level is counted when its pickup is activated.
        [Fact]
        public void MapAreasRevealAndGeocachesCount()
        {
            var scout = LevelScout().transform;
            var notebook = Singleton<NotebookManager>.instance;
            // The true argument includes inactive areas. Unrevealed areas are inactive, so without
            // it they would not be found at all.
            var areas = notebook.GetComponentsInChildren<MapFog>(true);
            var cache = new GameObject("Cache").AddComponent<Geocache>();
            cache.transform.SetParent(new GameObject("Old Stump").transform);
            var pickup = new GameObject("Pickup").AddComponent<PickupGeocacheActivatable>();
            pickup.myGeoCache = cache;
            EngineLoop.RunFrames(1);
            Assert.Equal("HilltopCamp", notebook.mapImage.sprite.name);

            scout.position = new Vector3(0f, 0.05f, 12f);
            EngineLoop.RunFrames(2);
            // Moving to z 12 reveals area 2 and no other.
            Assert.Equal(2, Assert.Single(areas, a => a.gameObject.activeSelf).fogID);
            // SaveMe's result must bring the reveal back after ResetAllMapRevealProgress hides
            // every area.
            var saved = notebook.SaveMe();
            notebook.ResetAllMapRevealProgress();
            Assert.DoesNotContain(areas, a => a.gameObject.activeSelf);
            notebook.LoadMe(saved);
            Assert.Equal(2, Assert.Single(areas, a => a.gameObject.activeSelf).fogID);

            var progression = Singleton<ProgressionManager>.instance;
            // The cache counts toward the level total before any pickup, and toward the collected
            // total once its pickup runs.
            Assert.Equal(1, progression.numGeocachesInLevel);
            pickup.Activate();
            EngineLoop.RunFrames(1);
            Assert.Equal(1, progression.numGeocachesCollectedInLevel);
        }

        // J36, the document UI: the notebook's lore list shows the collected lore, an entry opens its page, the viewer's Back
        // closes it, and then the notebook key closes the notebook.
        [Fact]
        public void LoreListShowsCollectedPagesAndOpensOne()
        {
            LevelScout();
            var lore = Singleton<NotebookManager>.instance.loreUIManager;
            var page = Doc<DocumentObj>("The Old Mill", DocumentType.Lore);
            page.documentImage = "mill";
            Singleton<PlayerDocumentManager>.instance.FoundDocument(page, false);
            // The recipe is found too but isn't lore, so the lore list holds the mill page alone.
            Singleton<PlayerDocumentManager>.instance.FoundDocument(Doc<DocumentObj>("Jam Tart", DocumentType.Recipe), false);

            Press("ToggleDocumentsPanel");
            EngineLoop.RunFrames(6);
            // Inactive entries are searched as well, so a hidden recipe entry would also fail
            // this.
            var entry = Assert.Single(lore.entryHolder.GetComponentsInChildren<DocumentEntryUI>(true));
            Assert.Equal("The Old Mill", entry.title.text);

            Assert.True(UIScreen.Click("The Old Mill"));
            Assert.True(lore.documentImage.gameObject.activeInHierarchy);
            Assert.True(Singleton<NotebookManager>.instance.documentShowing);
            Assert.True(UIScreen.Click("Back"));
            // Back hides the image holder and clears documentShowing; only then does the notebook
            // key close the notebook.
            Assert.False(lore.documentImageHolder.activeSelf);
            Assert.False(Singleton<NotebookManager>.instance.documentShowing);
            Press("ToggleNotebook");
            Assert.Equal(0f, Singleton<NotebookManager>.instance.mainCanvasGroup.alpha);
        }

        // J38, patrols: each Patrol placed in the level registers with its PatrolManager as it is enabled; a patrolling guard takes
        // the route with the waypoint nearest it and walks on from its nearest waypoint; a route disabled is no longer handed out.
        [Fact]
        public void GuardPatrolsTheNearestRegisteredRoute()
        {
            LevelScout();
            Patrol Route(string name, params Vector3[] points)
            {
                var route = new GameObject(name).AddComponent<Patrol>();
                route.myWaypoints = new List<Transform>();
                foreach (var p in points)
                {
                    var waypoint = new GameObject(name + " Waypoint").transform;
                    waypoint.position = p;
                    route.myWaypoints.Add(waypoint);
                }
                return route;
            }
            DumbNavMeshAI Guard()
            {
                var go = new GameObject("Guard");
                // At (3.5, 0, -2) the guard is about 1.1 from South's (4, 0, -3) and over 22 from
                // North, so it takes South.
                go.transform.position = new Vector3(3.5f, 0f, -2f);
                var guard = go.AddComponent<DumbNavMeshAI>();
                (guard.patrol, guard.patrolSpeed, guard.arrivalDistance, guard.thinkHowOften) = (true, 2f, 0.5f, 0.1f);
                return guard;
            }
            var north = Route("North", new Vector3(0f, 0f, 20f), new Vector3(5f, 0f, 20f));
            var south = Route("South", new Vector3(0f, 0f, -3f), new Vector3(4f, 0f, -3f), new Vector3(8f, 0f, -3f));
            var first = Guard();
            EngineLoop.RunSeconds(1f);
            Assert.Same(south, first.myPatrol);
            // Walking on from its nearest waypoint (index 1), the guard heads for index 2 at (8,
            // 0, -3); 1 s at speed 2 takes it past x 4.5.
            Assert.Equal(south.myWaypoints[2].position, first.myAgent.destination);
            Assert.True(first.transform.position.x > 4.5f, "x " + first.transform.position.x);

            // Deactivating the route's object disables its Patrol and takes it out of the manager,
            // so the next guard gets North despite the distance.
            south.gameObject.SetActive(false);
            var second = Guard();
            EngineLoop.RunSeconds(0.5f);
            Assert.Same(north, second.myPatrol);
        }
    }
}
