using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class AITests : GameTest
    {
        // The player's log: a job that throws inside the frame loop shows here.
        readonly StringWriter log = new StringWriter();
        /// <summary>
        /// xUnit makes a new instance of this class for each test, so each test's log holds only
        /// what was printed while it ran.
        /// </summary>
        public AITests() { Console.SetOut(log); }
        /// <summary>
        /// Reads the printed text only: any "Exception: " in it fails the test, whatever printed
        /// it.
        /// </summary>
        void AssertNoExceptions() { Assert.DoesNotContain("Exception: ", log.ToString()); }

        // An AI as a level holds one: a NavMeshAgent, a Rigidbody and the AI script wired to its agent.
        internal static T MakeAI<T>(string name, Vector3 at) where T : Base_Sense_AI
        {
            var go = new GameObject(name);
            go.transform.position = at;
            var agent = go.AddComponent<NavMeshAgent>();
            // Kinematic, so physics does not move the body; the crate test makes it dynamic for
            // the charge.
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<CapsuleCollider>();
            go.AddComponent<Animator>();
            var ai = go.AddComponent<T>();
            ai.myNavMeshAgent = agent;
            ai.myNavMeshObstacle = go.AddComponent<NavMeshObstacle>();
            // The obstacle is handed over switched off, so only the agent is active on the navmesh
            // at the start.
            ai.myNavMeshObstacle.enabled = false;
            // Half a metre, well inside the 1 m the tests allow when they check that an AI reached
            // its target.
            ai.targetReachedDistance = 0.5f;
            return ai;
        }

        // J31: a GroupActivatable adds a refugee to the party and takes it out, the events fire; the party is saved and restored.
        [Fact]
        public void RefugeeJoinsAndLeavesThePartyAndThePartyIsRestored()
        {
            LoadManagers();
            var refugee = MakeAI<Refugee_AI>("Refugee", Vector3.zero);
            var saveable = refugee.gameObject.AddComponent<AISenseSaveable>();
            saveable.uniqueId = "refugee-1";
            var join = new GameObject("Join").AddComponent<GroupActivatable>();
            join.refugees = new List<Refugee_AI> { refugee };
            // Only Join sets setGroupState; Leave, left at its default, takes the refugee out
            // instead.
            join.setGroupState = true;
            var leave = new GameObject("Leave").AddComponent<GroupActivatable>();
            leave.refugees = new List<Refugee_AI> { refugee };
            // Two frames let the new objects start up before the test uses them.
            EngineLoop.RunFrames(2);

            var events = new List<string>();
            PlayerAIGroupManager.GroupChanged added = ai => events.Add("added " + ai.name);
            PlayerAIGroupManager.GroupChanged removed = ai => events.Add("removed " + ai.name);
            PlayerAIGroupManager.characterAddedToGroup += added;
            PlayerAIGroupManager.characterRemovedFromGroup += removed;
            // The group events are static: the handlers come off in finally, so a failed assertion
            // does not leave them recording into later tests.
            try
            {
                var group = PlayerAIGroupManager.instance;
                join.Activate();
                EngineLoop.RunFrames(1);
                Assert.True(group.InGroup(refugee));
                // Taken while the refugee is in the party and kept as text, so the load below has
                // to put him back after he has left.
                string saved = group.SaveMe().ToString();

                leave.Activate();
                EngineLoop.RunFrames(1);
                Assert.False(group.InGroup(refugee));
                Assert.Equal(new[] { "added Refugee", "removed Refugee" }, events);

                group.LoadMe(JSON.Parse(saved));
                Assert.True(group.InGroup(refugee));
                AssertNoExceptions();
            }
            finally
            {
                PlayerAIGroupManager.characterAddedToGroup -= added;
                PlayerAIGroupManager.characterRemovedFromGroup -= removed;
            }
        }

        // J27: an aggrivated rat that sees another chases it and starts a fight; a second aggrivated rat joins the fight;
        // when it ends the strongest wins and the others are knocked out.
        [Fact]
        public void RatFightStartsASecondRatJoinsAndTheStrongestWins()
        {
            LevelScout();
            var a = MakeAI<Rat_AI>("RatA", new Vector3(10f, 0f, 0f));
            var b = MakeAI<Rat_AI>("RatB", new Vector3(12f, 0f, 0f));
            var c = MakeAI<Rat_AI>("RatC", new Vector3(16f, 0f, 0f));
            // Only RatC is given a strength, and the test expects it to beat both others.
            c.strength = 5;
            EngineLoop.RunFrames(2);

            a.aggrivated = true;
            // RatB stands 2 m from RatA; the 60 frames give the chase time to reach it and make
            // the fight.
            a.RatSeen(b);
            EngineLoop.RunFrames(60);
            var fight = UnityEngine.Object.FindObjectOfType<RatFight>();
            Assert.Equal(new[] { a, b }, fight.participants);
            c.aggrivated = true;
            // RatC, 4 m beyond RatB, sees a rat that is already fighting.
            c.RatSeen(b);
            EngineLoop.RunFrames(60);
            Assert.Equal(new[] { a, b, c }, fight.participants);
            Assert.Equal(AIEnum.AIState.fightingWithRats, c.myState);

            EngineLoop.RunSeconds(3f);
            // A destroyed RatFight tests false through UnityEngine.Object's bool conversion, so
            // this checks the fight object is gone.
            Assert.False(fight);
            Assert.Equal(new[] { a, b }, c.ratFightVictories);
            Assert.Equal(new[] { c }, a.ratFightDefeats);
            Assert.True(a.isIncapacitated() && b.isIncapacitated() && !c.isIncapacitated());
            AssertNoExceptions();
        }

        // J30: the target manager makes a target; a refugee that cares for its type hears of it, walks to it, and the
        // squawk manager plays the squawk set for the refugee's new state.
        [Fact]
        public void CreatedTargetDrawsTheRefugeeAndItSquawks()
        {
            LoadManagers();
            var refugee = MakeAI<Refugee_AI>("Refugee", Vector3.zero);
            refugee.aIRace = AIEnum.AIRace.Mouse;
            refugee.myRelevantTargetTypes = new List<AITargetManager.AITargetType> { AITargetManager.AITargetType.TravelTo };
            EngineLoop.RunFrames(2);

            // The target is 4 m off along x; the refugee starts at the origin.
            var target = AITargetManager.instance.CreateTarget(new Vector3(4f, 0f, 0f), AITargetManager.AITargetType.TravelTo);
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(target, refugee.currentTarget);
            Assert.True(DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("RefugeeOnMyWay"));
            // Five seconds to cover 4 m; the check allows 1 m, twice the 0.5 m reach distance
            // MakeAI sets.
            EngineLoop.RunSeconds(5f);
            Assert.True(Vector3.Distance(refugee.transform.position, target.transform.position) < 1f);
            AssertNoExceptions();
        }

        // J32: the boss announces an attack, the player dodges it with the arrow key shown for it and the streak grows;
        // each DamageBoss hurts the boss and the fifth fells it and opens the exit.
        [Fact]
        public void BossAttackIsDodgedAndFiveBlowsFellTheBoss()
        {
            LoadManagers();
            var box = DialogBox.instance;
            var boss = new GameObject("Boss").AddComponent<Boss>();
            // The first attack comes after 2 s and lasts 1 s.
            boss.timeBetweenAttacks = 2f;
            boss.attackTime = 1f;
            boss.exitBlocker = new GameObject("ExitBlocker");
            var dodge = new GameObject("BossDodge").AddComponent<BossDodge>();
            var images = new Dictionary<string, UnityEngine.UI.Image>();
            foreach (var f in new[] { "bossAttackHigh", "bossAttackLow", "bossAttackLeft", "bossAttackRight" })
                dodge.With(f, images[f] = new GameObject(f).AddComponent<UnityEngine.UI.Image>());
            dodge.dodgeStreakLabel = new GameObject("Streak").AddComponent<UnityEngine.UI.Text>();
            var damage = new GameObject("DamageBoss").AddComponent<DamageBoss>();
            damage.myBoss = boss;
            // 2.2 s is past the 2 s wait and inside the 1 s attack, so exactly one attack image is
            // on; Single fails on none or two.
            EngineLoop.RunSeconds(2.2f);

            // Duck a high blow, jump a low one, step away from a side blow.
            var shown = images.Single(i => i.Value.enabled).Key;
            var key = new Dictionary<string, KeyCode> { { "bossAttackHigh", KeyCode.DownArrow }, { "bossAttackLow", KeyCode.UpArrow },
                { "bossAttackLeft", KeyCode.RightArrow }, { "bossAttackRight", KeyCode.LeftArrow } }[shown];
            Input.SetKey(key, true);
            // By 3.2 s the 1 s attack that began at 2 s is over.
            EngineLoop.RunSeconds(1f);
            Assert.Equal("1", dodge.dodgeStreakLabel.text);
            Assert.False(images[shown].enabled);

            // Four blows hurt the boss without felling it; the fifth, below, fells it.
            for (int i = 0; i < 4; i++) damage.Activate();
            EngineLoop.RunFrames(1);
            Assert.True(boss.gameObject.activeSelf);
            Assert.True(box.dialogBoxRoot.activeSelf);
            Assert.Equal("<Scumsnout is hurt.>", box.dialogText.text);
            damage.Activate();
            EngineLoop.RunFrames(1);
            Assert.False(boss.gameObject.activeSelf);
            Assert.False(boss.exitBlocker.activeSelf);
            AssertNoExceptions();
        }

        // J29: the owl swoops on two rats: at the grab (its swoop clip's event) both are taken, the second is scattered by the
        // victim management; its last attack here sends it, once back to circling, into its next transport, whose flight (the
        // transition's clip events) drops the level's scout at the destination and then closes the transition.
        [Fact]
        public void OwlGrabsRatsThenCarriesTheScout()
        {
            var scout = LevelScout();
            var owl = new GameObject("Owl").AddComponent<Owl_AI>();
            var controller = new RuntimeAnimatorController();
            controller.AddState("Circling");
            var swoop = new AnimationClip("Swoop", 1f);
            // The grab falls halfway through the 1 s swoop; the test looks at 0.6 s, just after
            // it.
            swoop.AddEvent(new AnimationEvent { time = 0.5f, functionName = "GrabAttack" });
            controller.AddState("Swoop Attack", swoop);
            // The swoop ends back in Circling, which is where the owl moves on to its transport.
            controller.AddTransition("Swoop Attack", "Circling");
            owl.myAnimator = owl.gameObject.AddComponent<Animator>();
            owl.myAnimator.runtimeAnimatorController = controller;
            owl.attackRange = 3f;
            // ~0 is every layer, so the owl's check finds the rats whatever layer they are on.
            owl.attackLayerMask = ~0;
            // One attack per location makes this the owl's last here, which is what sends it to
            // the transport.
            owl.maxAttacksPerLocation = 1;
            owl.myVictimManagement = new GameObject("Victims").AddComponent<OwlVictimManagement>();
            var thrownRat = new GameObject("Thrown rat");
            // The spare thrown rat waits switched off; being switched on shows the victim
            // management used it.
            thrownRat.SetActive(false);
            thrownRat.AddComponent<Animator>();
            var thrown = thrownRat.AddComponent<ThrownRatAnimatorOperator>();
            owl.myVictimManagement.extraRats = new List<ThrownRatAnimatorOperator> { thrown };
            new GameObject("Capt Snow").AddComponent<CaptSnowDialogManager>().captSnow = owl;
            var transport = new GameObject("Transport").AddComponent<OwlTransportActivatable>();
            transport.transitionTimeline = transport.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
            transport.destinationLocation = new GameObject("Ridge").transform;
            transport.destinationLocation.position = new Vector3(20f, 0f, 5f);
            transport.transitionGameObject = new GameObject("Transition");
            transport.transitionGameObject.SetActive(false);
            transport.transitionGameObject.AddComponent<OwlTransportHelper>();
            var flight = new AnimationClip("Flight", 2f);
            // One second into the 2 s flight the scout is dropped and turned to 90° about y (the
            // float parameter); at 1.8 s the transition closes.
            flight.AddEvent(new AnimationEvent { time = 1f, functionName = "MouseDropOff", floatParameter = 90f });
            flight.AddEvent(new AnimationEvent { time = 1.8f, functionName = "EndTransition" });
            var flightController = new RuntimeAnimatorController();
            flightController.AddState("Flight", flight);
            transport.transitionGameObject.AddComponent<Animator>().runtimeAnimatorController = flightController;
            owl.owlTransportActivatables = new List<Activatable> { transport };
            // The rats stand 1 m and about 1.41 m from the attack point, both inside the 3 m
            // range.
            var rats = new[] { new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 1f) }.Select(p =>
            {
                var rat = new GameObject("Rat") { tag = "AI" };
                rat.transform.position = p;
                rat.AddComponent<CapsuleCollider>();
                return rat;
            }).ToArray();
            EngineLoop.RunFrames(2);

            owl.AttackPosition(Vector3.zero);
            // At 0.6 s the grab (0.5 s) is done but the swoop (1 s) is not, so the transport has
            // not opened yet.
            EngineLoop.RunSeconds(0.6f);
            Assert.All(rats, r => Assert.False(r.activeSelf));
            Assert.True(thrown.gameObject.activeSelf);
            Assert.Equal(rats[1].transform.position, thrown.transform.position);
            Assert.False(transport.transitionGameObject.activeSelf);

            // By 1.6 s the swoop has ended and the owl, circling again, has started its transport;
            // the index has moved past the one transport to 1.
            EngineLoop.RunSeconds(1f);
            Assert.True(transport.transitionGameObject.activeSelf);
            Assert.Equal(1, owl.currentActivatableIndex);
            // Two more seconds cover the drop at 1 s into the flight and its end at 1.8 s.
            EngineLoop.RunSeconds(2f);
            Assert.Equal(transport.destinationLocation.position, scout.transform.position);
            // Compared to one decimal place, as the angle is read back through a rotation.
            Assert.Equal(90f, scout.transform.eulerAngles.y, 1);
            Assert.False(transport.transitionGameObject.activeSelf);
            AssertNoExceptions();
        }

        // J28: a loud distraction makes Scumsnout charge at his target; he runs into a crate on the way, which counts
        // the hit, and he stays stunned for his stun time.
        [Fact]
        public void ScumsnoutChargesIntoACrateAndIsStunned()
        {
            LevelScout();
            var scumsnout = MakeAI<Scumsnout_AI>("Scumsnout", new Vector3(10f, 0f, 0f));
            scumsnout.myRigidbody = scumsnout.GetComponent<Rigidbody>();
            // Dynamic so the charge can run the body into the crate; with gravity off it does not
            // fall.
            scumsnout.myRigidbody.isKinematic = false;
            scumsnout.myRigidbody.useGravity = false;
            scumsnout.timeStunned = 2f;
            var crate = new GameObject("Crate");
            // The crate stands 4 m along his line from z 0 to the target at z 10, so the charge
            // meets it.
            crate.transform.position = new Vector3(10f, 0f, 4f);
            crate.AddComponent<BoxCollider>();
            var hits = crate.AddComponent<ActivateBasedOnCounter>();
            // Each hit counts down: one hit leaves 2.
            hits.activations = 3;
            var noise = new GameObject("Horn").AddComponent<NoiseMaker>();
            noise.noiseType = NoiseManager.NoiseType.LoudRatDistraction;
            noise.volume = 50;
            EngineLoop.RunFrames(2);
            // He is given his target first, which the charge then heads for.
            scumsnout.ReceiveTarget(AITargetManager.instance.CreateTarget(new Vector3(10f, 0f, 10f), AITargetManager.AITargetType.TravelTo));
            EngineLoop.RunSeconds(1.5f);

            noise.makeNoise = true;
            EngineLoop.RunSeconds(1.5f);
            Assert.True(scumsnout.stunned);
            Assert.Equal(2, hits.activations);
            // Another 2.5 s is past his 2 s stun.
            EngineLoop.RunSeconds(2.5f);
            Assert.False(scumsnout.stunned);
            AssertNoExceptions();
        }

        // J28: a loud distraction makes Scumsnout charge at his target 15 m off; with a charge distance of 3 m his charge
        // ends after 3 m (he walks on from there).
        [Fact]
        public void ScumsnoutsChargeStopsAtItsChargeDistance()
        {
            LevelScout();
            // Starts at z −5, 15 m from the target at z 10, far beyond the 3 m charge distance.
            var scumsnout = MakeAI<Scumsnout_AI>("Scumsnout", new Vector3(10f, 0f, -5f));
            scumsnout.myRigidbody = scumsnout.GetComponent<Rigidbody>();
            scumsnout.chargeDistance = 3f;
            var noise = new GameObject("Horn").AddComponent<NoiseMaker>();
            noise.noiseType = NoiseManager.NoiseType.LoudRatDistraction;
            noise.volume = 50;
            EngineLoop.RunFrames(2);
            scumsnout.ReceiveTarget(AITargetManager.instance.CreateTarget(new Vector3(10f, 0f, 10f), AITargetManager.AITargetType.TravelTo));
            EngineLoop.RunSeconds(1.5f);

            var from = scumsnout.transform.position;
            noise.makeNoise = true;
            EngineLoop.RunSeconds(0.7f);
            // The 3 m charge distance, give or take half a metre.
            Assert.InRange(Vector3.Distance(from, scumsnout.transform.position), 2.5f, 3.5f);
            AssertNoExceptions();
        }

        // J27 (spawning): an activatable sends a spare rat out of the level's pool to its spawn point with its first
        // target; the rat's containers reach it while it is out, so a WarpNavMeshAgent through the container moves it.
        [Fact]
        public void PoolRatIsSentOutAndReachedThroughItsContainers()
        {
            LevelScout();
            var aiBox = ScriptableObject.CreateInstance<Base_AIContainer>();
            var agentBox = ScriptableObject.CreateInstance<NavmeshAgentContainer>();
            var rat = MakeAI<Rat_AI>("Pool rat", Vector3.zero);
            rat.myContainer = aiBox;
            rat.navAgentContainer = agentBox;
            // Switched off before it starts, as a rat waiting in the pool is.
            rat.gameObject.SetActive(false);
            new GameObject("RatManager").AddComponent<RatManager>().ratPool = new List<GameObject> { rat.gameObject };
            var spawn = new GameObject("Spawn");
            spawn.transform.position = new Vector3(10f, 0f, 0f);
            var send = new GameObject("Send").AddComponent<GenerateRandomRatFromPool>();
            send.spawnLocation = spawn;
            send.firstTarget = AITargetManager.instance.CreateTarget(new Vector3(10f, 0f, 6f), AITargetManager.AITargetType.TravelTo);
            EngineLoop.RunFrames(2);
            // The containers are filled only while the rat is out, so a pooled rat leaves them
            // empty.
            Assert.Null(aiBox.ai);

            send.Activate();
            EngineLoop.RunSeconds(1f);
            Assert.True(rat.gameObject.activeSelf);
            // The pool's only rat is out, so none is left to hand out.
            Assert.Null(RatManager.instance.GetARat());
            Assert.Equal(rat, aiBox.ai);
            // The first target may already be current or still queued, so both places are
            // searched.
            Assert.Contains(send.firstTarget, rat.targets.Append(rat.currentTarget));
            Assert.Equal(10f, rat.transform.position.x, 2);

            var warp = new GameObject("Warp").AddComponent<WarpNavMeshAgent>();
            warp.container = agentBox;
            warp.newPositionTransform = new GameObject("There").transform;
            warp.newPositionTransform.position = new Vector3(-5f, 0f, 0f);
            warp.Activate();
            EngineLoop.RunFrames(1);
            // The warp reaches the rat only through the agent container; the test never hands it
            // the rat.
            Assert.Equal(-5f, rat.transform.position.x, 2);
            // Switching the rat off empties both containers again.
            rat.gameObject.SetActive(false);
            Assert.Null(aiBox.ai);
            Assert.Null(agentBox.agent);
            AssertNoExceptions();
        }

        // J31 (party orders): a waypoint the player places reaches the party's members only, and the recall takes it
        // back; down the player picks up warms the party's refugees; the party sneaks while the player does.
        [Fact]
        public void PartyWaypointsWarmthAndSneakingReachOnlyMembers()
        {
            LoadManagers();
            var member = MakeAI<Refugee_AI>("Member", Vector3.zero);
            var stranger = MakeAI<Refugee_AI>("Stranger", new Vector3(5f, 0f, 0f));
            foreach (var r in new[] { member, stranger })
            {
                r.myRelevantTargetTypes = new List<AITargetManager.AITargetType> { AITargetManager.AITargetType.TravelTo };
                r.warmth = 10f;
                // Zero loss keeps both at 10, so the sums below are exact.
                r.warmthReductionRate = 0f;
            }
            EngineLoop.RunFrames(2);
            var group = PlayerAIGroupManager.instance;
            group.AddToGroup(member);

            group.CreateAiTargetsForGroup(new Vector3(0f, 0f, 3f), 1f, AITargetManager.AITargetType.TravelTo);
            EngineLoop.RunFrames(1);
            // With null slots and repeats dropped, exactly one target must have reached the
            // member.
            var waypoint = member.targets.Append(member.currentTarget).Where(t => t != null).Distinct().Single();
            Assert.True(waypoint.groupMade);
            Assert.DoesNotContain(waypoint, stranger.targets.Append(stranger.currentTarget));
            group.RemoveCurrentGroupAbilityAITargets();
            EngineLoop.RunFrames(1);
            Assert.DoesNotContain(waypoint, member.targets.Append(member.currentTarget));

            PlayerInventory.instance.AddItem(new Item { type = Item.ItemType.Resource_Down, amount = 6 });
            // 16 is the member's 10 plus the 6 down; the stranger, outside the party, keeps 10.
            Assert.Equal(16, group.GetPartyWarmth());
            Assert.Equal(10f, stranger.warmth);
            group.SneakEvent(true);
            Assert.True(member.sneaking);
            Assert.False(stranger.sneaking);
            AssertNoExceptions();
        }

        // J31 (legacy refugees): a BuddyCall in the level warps the refugee to its warp point and has the level's RefugeeManager
        // make its Approach waypoint, which the HUD's waypoint marker shows; the refugee walks to the waypoint, and the manager
        // removes it (and the marker its spot) once the refugee has reached it.
        [Fact]
        public void BuddyCallMakesAWaypointTheRefugeeWalksToAndItIsRemoved()
        {
            LevelScout();
            var refugee = new GameObject("Refugee");
            refugee.transform.position = new Vector3(-20f, 0f, 0f);
            refugee.AddComponent<Animator>();
            refugee.AddComponent<CapsuleCollider>();
            refugee.AddComponent<Rigidbody>().isKinematic = true;
            var ai = refugee.AddComponent<Refugee>();
            ai.myNavMeshAgent = refugee.AddComponent<NavMeshAgent>();
            ai.maxSightDistance = 10f;
            var call = new GameObject("Buddy Call").AddComponent<BuddyCall>();
            call.transform.position = new Vector3(-4f, 0f, 0f);
            call.waypointPosition = new GameObject("Approach").AddComponent<RefugeeWaypoint>();
            call.waypointPosition.myWaypointType = RefugeeManager.WaypointType.Approach;
            call.waypointPosition.transform.position = new Vector3(-4f, 0f, 4f);
            var warp = new GameObject("Warp Point").transform;
            warp.position = new Vector3(-6f, 0f, 0f);
            call.refugeeWarpPoints = new List<Transform> { warp };
            EngineLoop.RunFrames(2);

            call.Activate();
            EngineLoop.RunFrames(1);
            Assert.Equal(warp.position, refugee.transform.position);
            // Single: the call must make exactly one waypoint.
            var waypoint = RefugeeManager.instance.refugeeWaypoints.Single();
            Assert.Equal(call.waypointPosition.transform.position, waypoint.transform.position);
            var marker = WorldspaceIconManager.instance.myWSI_RefugeeWaypoint;
            Assert.Equal(waypoint.transform.position, marker.targetPositions.Single());
            EngineLoop.RunSeconds(2f);
            Assert.True(marker.myParticleSystem.particleCount > 0);
            Assert.True(waypoint);
            // The refugee starts about 4.47 m from the waypoint, (-6,0,0) to (-4,0,4); 1 to 4 m
            // means it is on its way but not there yet.
            Assert.InRange(Vector3.Distance(refugee.transform.position, waypoint.transform.position), 1f, 4f);
            EngineLoop.RunSeconds(4f);
            Assert.InRange(Vector3.Distance(refugee.transform.position, call.waypointPosition.transform.position), 0f, 1f);
            // A removed waypoint object tests false through UnityEngine.Object's bool conversion.
            Assert.False(waypoint);
            Assert.Empty(RefugeeManager.instance.refugeeWaypoints);
            Assert.Empty(marker.targetPositions);
            AssertNoExceptions();
        }

        // J31: a refugee of the party sent into a tilting plank's zone hides its buddy wall, and sent out again brings it back.
        [Fact]
        public void RefugeeInTheTiltingPlankZoneHidesTheBuddyWall()
        {
            LevelScout(PlayerManager.Character.Liam);
            var wall = new GameObject("Buddy Wall");
            var zone = new GameObject("Tilting Plank Zone").AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(2f, 2f, 2f);
            // The 2 m box at (-4,1,4) spans x −5..−3, y 0..2, z 3..5: the first waypoint is inside
            // it and the second, at z −2, outside.
            zone.transform.position = new Vector3(-4f, 1f, 4f);
            zone.gameObject.AddComponent<ResetAnglePlayerNotFound>().buddyWall = wall;
            EngineLoop.RunSeconds(2f);
            Assert.True(wall.activeSelf);

            PlayerAIGroupManager.instance.CreateAiTargetsForGroup(new Vector3(-4f, 0f, 4f), 1f, AITargetManager.AITargetType.TravelTo);
            EngineLoop.RunSeconds(5f);
            Assert.False(wall.activeSelf);
            PlayerAIGroupManager.instance.CreateAiTargetsForGroup(new Vector3(-4f, 0f, -2f), 1f, AITargetManager.AITargetType.TravelTo);
            EngineLoop.RunSeconds(5f);
            Assert.True(wall.activeSelf);
            AssertNoExceptions();
        }

        // A rat as a level holds one: a rat-sized body, eyes, a vision trigger, ears and a nose for the prints it sees.
        static Rat_AI Rat(Vector3 at, float facing)
        {
            var rat = MakeAI<Rat_AI>("Rat", at);
            rat.tag = "AI";
            // Yaw 0 faces +z and 180 faces −z.
            rat.transform.rotation = Quaternion.Euler(0f, facing, 0f);
            var body = rat.GetComponent<CapsuleCollider>();
            // Body from y 0 to 0.6 with a 0.25 m radius; the eyes, 0.3 m forward, sit just outside
            // it.
            body.center = new Vector3(0f, 0.3f, 0f);
            body.height = 0.6f;
            body.radius = 0.25f;
            // 720°/s turns the rat right round (180°) in a quarter second.
            rat.myNavMeshAgent.angularSpeed = 720f;
            rat.eyes = new GameObject("Eyes").transform;
            rat.eyes.SetParent(rat.transform, false);
            rat.eyes.localPosition = new Vector3(0f, 0.4f, 0.3f);
            rat.visibleLayers = ~LayerMask.GetMask("Ignore Raycast");
            rat.visualRange = 12f;
            rat.visualAngle = 100f;
            rat.hearingModifier = 6f;
            rat.reactionTimePause = 0.3f;
            rat.captureDistance = 1f;
            rat.captureCheckLayerMask = rat.visibleLayers;
            // Rises linearly from 0.5 at 0 to 2 at 12, the visual range; at 6 it gives 1.25.
            rat.playerAwarenessGainCurve = AnimationCurve.Linear(0f, 0.5f, 12f, 2f);
            rat.myRelevantTargetTypes = new List<AITargetManager.AITargetType> { AITargetManager.AITargetType.Player };
            rat.maxScentMarkerDetectDistance = 8f;
            var vision = new GameObject("Vision").AddComponent<AIVision>();
            vision.transform.SetParent(rat.transform, false);
            var sphere = vision.gameObject.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 10f;
            vision.myAI = rat;
            vision.myVisionColliders = new List<Collider> { sphere };
            rat.myAIVision = vision;
            return rat;
        }

        // J27: a rat facing away hears the walking scout's steps and follows the sound, turns and sees the scout, grows aware,
        // chases and captures it: the scout goes back to the checkpoint it passed; nothing throws.
        [Fact]
        public void RatHearsSeesChasesAndCapturesTheScout()
        {
            var scout = LevelScout();
            var rat = Rat(new Vector3(0f, 0f, 9f), 0f);
            var states = new List<AIEnum.AIState>();
            // Each state is kept only at its first entry, so the filter below sees the order in
            // which the three states first came.
            Base_AI.AiStateChanged record = (ai, state, behaviour) => { if (ai == rat && !states.Contains(state)) states.Add(state); };
            Base_AI.aiStateChanged += record;
            try
            {
                InputFeed.PressControl("<Keyboard>/w");
                EngineLoop.RunSeconds(3f);
                InputFeed.ReleaseControl("<Keyboard>/w");
                EngineLoop.RunSeconds(3f);
                var order = new[] { AIEnum.AIState.followSound, AIEnum.AIState.seeingPlayer, AIEnum.AIState.capturePlayer };
                Assert.Equal(order, states.Where(order.Contains));
                Assert.True(scout.transform.position.z < 3f, "z " + scout.transform.position.z);
                AssertNoExceptions();
            }
            finally { Base_AI.aiStateChanged -= record; }
        }

        // J27 (J13): a rat with useAwarenessIcon that sees the scout gets the HUD's awareness icon over it, its danger fill following the
        // rat's awareness as it grows; once the scout has stepped behind a wall the rat has lost it, the warning fill drains with
        // the awareness, and when the rat has lost interest the icon goes back to the manager.
        [Fact]
        public void RatsAwarenessIconFollowsItsAwarenessAndGoesBack()
        {
            LevelScout();
            // atan2(5, −7) ≈ 144.5° turns the rat's forward to (5, 0, −7), from its place at (−5,
            // 0, 7) straight at the origin.
            var rat = Rat(new Vector3(-5f, 0f, 7f), Mathf.Atan2(5f, -7f) * Mathf.Rad2Deg);
            rat.useAwarenessIcon = true;
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.size = new Vector3(0.5f, 2f, 1.5f);
            // The wall spans x −2.75..−2.25 and z 4..5.5. The sight line from the rat to the
            // origin crosses x −2.5 at z 3.5, clear of it; to a point (0, 0, z) it crosses at (7 +
            // z) / 2, behind the wall for z from 1 to 4.
            wall.transform.position = new Vector3(-2.5f, 1f, 4.75f);
            EngineLoop.RunSeconds(0.1f);
            var icon = rat.myAwarenessIcon;
            // Read after a tenth of a second, so the later check can ask for growth of at least
            // 0.1.
            float seen = icon.dangerFillSprite.fillAmount;
            EngineLoop.RunSeconds(0.3f);
            Assert.True(icon.gameObject.activeInHierarchy);
            Assert.Equal(WorldspaceIconManager.instance.myAIAwarenessIconParent, icon.transform.parent);
            Assert.Equal(Camera.main.WorldToScreenPoint(rat.transform.position + Vector3.up * 1.5f), icon.transform.position);
            Assert.Equal("Sight", icon.iconSprite.sprite.name);
            Assert.Equal(rat.GetPlayerAwareness(), icon.dangerFillSprite.fillAmount);
            // At least 0.1 up in the 0.3 s since, yet short of full.
            Assert.InRange(icon.dangerFillSprite.fillAmount, seen + 0.1f, 0.9f);

            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(1f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            Assert.Equal("Lost", icon.iconSprite.sprite.name);
            Assert.Equal(0f, icon.dangerFillSprite.fillAmount);
            Assert.Equal(rat.GetPlayerAwareness(), icon.warningFillSprite.fillAmount);
            EngineLoop.RunSeconds(2f);
            Assert.Equal(0f, rat.GetPlayerAwareness());
            Assert.Null(rat.myAwarenessIcon);
            Assert.False(icon.gameObject.activeSelf);
            Assert.Null(icon.targetTransform);
            AssertNoExceptions();
        }

        // J27 (J19): the scout walking into the level's tall grass hides: her detection particles stop, and a rat 5 m away facing her,
        // which sees a hiding target only within 1 m, does not see her; walking out of it, she is seen.
        [Fact]
        public void ScoutHidingInTheTallGrassIsNotSeen()
        {
            var scout = LevelScout();
            InputFeed.SetValue("MoveHorizontal", 1f);
            EngineLoop.RunSeconds(2.2f);
            InputFeed.SetValue("MoveHorizontal", 0f);
            EngineLoop.RunFrames(2);
            Assert.Contains("Hiding", log.ToString());
            Assert.False(scout.myScentObject.myAIDetectPS.emission.enabled);
            var at = scout.transform.position;
            // Five metres ahead of her, turned 180° to face her.
            var rat = Rat(new Vector3(at.x, 0f, at.z + 5f), 180f);
            rat.hiddenVisualRange = 1f;
            // The same layers as in the open, so only the 1 m range keeps her unseen at 5 m.
            rat.hiddenVisibleLayers = rat.visibleLayers;
            EngineLoop.RunSeconds(1f);
            Assert.Equal(0f, rat.GetPlayerAwareness());

            InputFeed.SetValue("MoveHorizontal", -1f);
            EngineLoop.RunSeconds(2f);
            InputFeed.SetValue("MoveHorizontal", 0f);
            EngineLoop.RunFrames(2);
            Assert.Contains("Not Hiding", log.ToString());
            Assert.True(scout.myScentObject.myAIDetectPS.emission.enabled);
            Assert.True(rat.GetPlayerAwareness() > 0f);
            AssertNoExceptions();
        }

        // J27, smell: a rat that patrols where the scout walked (out of sight and earshot of the scout by then) takes the
        // scout's scent prints and follows the trail.
        [Fact]
        public void RatFollowsTheScoutsScentPrints()
        {
            LevelScout();
            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(3f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            var rat = Rat(new Vector3(0f, 0f, -7f), 0f);
            var post = new GameObject("Patrol Point").AddComponent<AITarget>();
            // The patrol post is where the rat already stands, so a move past z −5 is not the
            // patrol's doing.
            post.transform.position = rat.transform.position;
            post.myType = AITargetManager.AITargetType.Patrol;
            rat.targets.Add(post);
            EngineLoop.RunSeconds(4f);
            Assert.Equal(AIEnum.AIState.followTrail, rat.myState);
            Assert.Contains(rat.currentScentMarker, FootStepManager.instance.GetCurrentScentPrints());
            Assert.True(rat.transform.position.z > -5f, "z " + rat.transform.position.z);
            AssertNoExceptions();
        }

        // J27, looting: a rat with a loot bag for one item loots a chest of two; it carries the item it took to its stash (which the
        // level's target manager ranks above the chest), not back into the chest.
        [Fact]
        public void LootingRatCarriesWhatItTookToItsStash()
        {
            LevelScout();
            var rat = Rat(new Vector3(10f, 0f, 0f), 0f);
            rat.myRelevantTargetTypes.Clear();
            // Its animator: each loop of looting or stashing takes or leaves an item (its clip's event).
            var controller = new RuntimeAnimatorController();
            // Each of Looting and Stashing has its own bool; its 1 s clip fires its handler
            // halfway through.
            foreach (var b in new[] { "Looting", "Stashing", "Has Loot" }) controller.AddParameter(b, AnimatorControllerParameterType.Bool);
            controller.AddState("Idle");
            foreach (var (state, handler) in new[] { ("Looting", "AnimationEvent_LootGrabbed"), ("Stashing", "AnimationEvent_LootStashed") })
            {
                var clip = new AnimationClip(state, 1f);
                clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = handler });
                controller.AddState(state, clip);
                controller.AddTransition(null, state, state);
                controller.AddTransition(state, "Idle", state, false);
            }
            rat.GetComponent<Animator>().runtimeAnimatorController = controller;
            rat.lootBag = new GameObject("Loot Bag").AddComponent<Container>();
            // The bag holds one item, so one of the chest's two stays behind.
            rat.maxHeldItems = 1;
            Container Box(string name, Vector3 at, AITargetManager.AITargetType type)
            {
                var box = new GameObject(name).AddComponent<Container>();
                box.transform.position = at;
                box.gameObject.AddComponent<AITarget>().myType = type;
                return box;
            }
            var chest = Box("Chest", new Vector3(10f, 0f, 3f), AITargetManager.AITargetType.LootableObject);
            var bread = new Item { name = "Bread", type = Item.ItemType.Resource_Down, amount = 1 };
            var cheese = new Item { name = "Cheese", type = Item.ItemType.Resource_Down, amount = 1 };
            chest.contents.AddRange(new[] { bread, cheese });
            var stash = Box("Stash", new Vector3(14f, 0f, 0f), AITargetManager.AITargetType.LootStash);
            rat.lootStash = stash.GetComponent<AITarget>();
            rat.targets.Add(chest.GetComponent<AITarget>());
            EngineLoop.RunSeconds(9f);
            Assert.Single(chest.contents);
            Assert.Empty(rat.lootBag.contents);
            // Whichever item left the chest is the one the stash must hold.
            Assert.Equal(new[] { bread, cheese }.Except(chest.contents), stash.contents);
            AssertNoExceptions();
        }

        // J31 (J27): a silent rat walking past the party's Liam Refugee 3 m away, in plain sight, is seen through his vision and
        // he hides.
        [Fact]
        public void RefugeeHidesFromARatHeSees()
        {
            LevelScout();
            var liam = GameObject.Find("Liam Refugee").GetComponent<Refugee_AI>();
            EngineLoop.RunSeconds(3f);
            Assert.NotEqual(AIEnum.AIState.hide, liam.myState);
            var at = liam.transform.position;
            var rat = Rat(at + new Vector3(3f, 0f, 6f), 180f);
            // Drops the Player type Rat() gave it; the rat walks from 6 m ahead of Liam to 8 m
            // behind, 3 m to his side.
            rat.myRelevantTargetTypes.Clear();
            rat.ReceiveTarget(AITargetManager.instance.CreateTarget(at + new Vector3(3f, 0f, -8f), AITargetManager.AITargetType.TravelTo));
            EngineLoop.RunSeconds(5f);
            // z beyond at.z + 1 means it has passed him.
            Assert.True(rat.transform.position.z < at.z + 1f, "rat at " + rat.transform.position);
            Assert.Equal(AIEnum.AIState.hide, liam.myState);
            AssertNoExceptions();
        }

        // J31 (J27): a silent rat that walks into the party's Liam Refugee's vision behind a wall is not seen there; once it
        // steps out from behind the wall, in plain sight, he sees it and hides.
        [Fact]
        public void RefugeeHidesFromARatThatStepsOutFromBehindAWall()
        {
            LevelScout();
            var liam = GameObject.Find("Liam Refugee").GetComponent<Refugee_AI>();
            EngineLoop.RunSeconds(3f);
            var at = liam.transform.position;
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.size = new Vector3(0.5f, 2f, 3f);
            // Relative to Liam the wall covers x 1.25..1.75 and z 1..4. The sight line to the rat,
            // walking down x = 3, crosses x 1.5 at half the rat's z, so it is blocked while the
            // rat is between z 2 and 8.
            wall.transform.position = at + new Vector3(1.5f, 1f, 2.5f);
            var rat = Rat(at + new Vector3(3f, 0f, 6f), 180f);
            rat.myRelevantTargetTypes.Clear();
            rat.ReceiveTarget(AITargetManager.instance.CreateTarget(at + new Vector3(3f, 0f, -8f), AITargetManager.AITargetType.TravelTo));
            EngineLoop.RunSeconds(3.5f);
            Assert.InRange(Vector3.Distance(rat.transform.position, liam.transform.position), 3.5f, 4.8f);
            Assert.NotEqual(AIEnum.AIState.hide, liam.myState);
            EngineLoop.RunSeconds(3f);
            Assert.True(rat.transform.position.z < at.z + 1f, "rat at " + rat.transform.position);
            Assert.Equal(AIEnum.AIState.hide, liam.myState);
            AssertNoExceptions();
        }

        // J31: the scout who was not chosen comes out as a refugee, joins the party at the level's start and, once she has
        // reached the player, follows him as he walks one way and then another, keeping her distance while he stands; she walks on to each waypoint the party is given.
        [Fact]
        public void TheOtherScoutJoinsThePartyAndFollowsThePlayer()
        {
            var scout = LevelScout(PlayerManager.Character.Liam);
            var sophia = GameObject.Find("Sophia Refugee").GetComponent<Refugee_AI>();
            // Choosing Liam leaves Sophia as the refugee; no Liam Refugee is made.
            Assert.Null(GameObject.Find("Liam Refugee"));
            Assert.True(PlayerAIGroupManager.instance.InGroup(sophia));
            EngineLoop.RunSeconds(3f);
            foreach (var key in new[] { "<Keyboard>/w", "<Keyboard>/d" })
            {
                InputFeed.PressControl(key);
                EngineLoop.RunSeconds(2f);
                InputFeed.ReleaseControl(key);
                EngineLoop.RunSeconds(2f);
                Assert.InRange(Vector3.Distance(sophia.transform.position, scout.transform.position), 0.5f, 1.5f);
            }
            EngineLoop.RunSeconds(8f);
            // After 8 s of standing she keeps at least 0.9 m from him.
            Assert.InRange(Vector3.Distance(sophia.transform.position, scout.transform.position), 0.9f, 1.5f);
            Assert.True(scout.transform.position.z > 3f && scout.transform.position.x > 4f, "at " + scout.transform.position);
            foreach (var waypoint in new[] { new Vector3(-3f, 0f, 2f), new Vector3(-3f, 0f, -3f) })
            {
                PlayerAIGroupManager.instance.CreateAiTargetsForGroup(waypoint, 1f, AITargetManager.AITargetType.TravelTo);
                EngineLoop.RunSeconds(5f);
                Assert.InRange(Vector3.Distance(sophia.transform.position, waypoint), 0f, 1.5f);
            }
            AssertNoExceptions();
        }

        // J31: Sophia walks to a dumbwaiter with Liam following and presses e; Liam climbs in, is saved (the event, a checkpoint)
        // and the story's line for him shows.
        [Fact]
        public void TheFollowingRefugeeIsSavedInTheDumbwaiter()
        {
            LevelScout();
            var liam = GameObject.Find("Liam Refugee").GetComponent<Refugee_AI>();
            var dumbwaiter = new GameObject("Dumbwaiter");
            dumbwaiter.transform.position = new Vector3(-4.5f, 1f, 0f);
            var zone = dumbwaiter.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            // The trigger spans x −6..−3 and z −1.5..1.5 around the dumbwaiter.
            zone.size = new Vector3(3f, 2f, 3f);
            var waiter = dumbwaiter.AddComponent<RefugeeToDumbwaiter>();
            waiter.target = new GameObject("Inside").AddComponent<AITarget>();
            waiter.target.myType = AITargetManager.AITargetType.Final;
            waiter.target.transform.position = new Vector3(-5.5f, 0.3f, 0f);
            var saved = new List<Refugee_AI>();
            RefugeeToDumbwaiter.RefugeeSaved record = ai => saved.Add(ai);
            RefugeeToDumbwaiter.refugeeSaved += record;
            var inside = Vector3.zero;
            liam.refugeeInDumbwaiter += ai => inside = ai.transform.position;
            try
            {
                EngineLoop.RunSeconds(2f);
                InputFeed.PressControl("<Keyboard>/a");
                EngineLoop.RunSeconds(2f);
                InputFeed.ReleaseControl("<Keyboard>/a");
                EngineLoop.RunSeconds(2f);
                // No checkpoint yet, so the one found after the e press comes from the dumbwaiter.
                Assert.False(Singleton<SaveManager>.instance.HasCheckpointDataForScene(Scenes.Level));
                InputFeed.PressControl("<Keyboard>/e");
                // Held for one frame, it makes a single press.
                EngineLoop.RunFrames(1);
                InputFeed.ReleaseControl("<Keyboard>/e");
                EngineLoop.RunSeconds(6f);
                Assert.Equal(waiter.target.transform.position, inside);
                Assert.Equal(new[] { liam }, saved);
                Assert.False(liam.gameObject.activeSelf);
                Assert.True(Singleton<SaveManager>.instance.HasCheckpointDataForScene(Scenes.Level));
                var dialog = Singleton<DialogManager>.instance;
                Assert.Equal(("Liam", "I'm in. Send me up to the camp!"), (dialog.nPCLabel.text, dialog.message.text));
                AssertNoExceptions();
            }
            finally { RefugeeToDumbwaiter.refugeeSaved -= record; }
        }

        // J27, J31: a rat and the following refugee, each sent to a target past a jump link, jump across it (the agent off and on)
        // and walk on to the target.
        [Fact]
        public void RatAndRefugeeCrossAJumpLinkAndWalkOnToTheirTargets()
        {
            LevelScout();
            var liam = GameObject.Find("Liam Refugee").GetComponent<Refugee_AI>();
            var rat = Rat(new Vector3(20f, 0f, 10f), 180f);
            rat.myRigidbody = rat.GetComponent<Rigidbody>();
            var jump = new RuntimeAnimatorController();
            jump.AddState("Idle");
            jump.AddState("Rat_Jump_Short", new AnimationClip("Rat_Jump_Short", 1f));
            jump.AddTransition(null, "Rat_Jump_Short", "Jump_Trigger");
            jump.AddTransition("Rat_Jump_Short", "Idle");
            rat.GetComponent<Animator>().runtimeAnimatorController = jump;
            EngineLoop.RunSeconds(2f);

            var toward = new Vector3(0f, 0f, -1f);
            // Links are laid from where each mover stands after 2 s, so each lies on its straight
            // way to its target.
            foreach (var from in new[] { rat.transform.position, liam.transform.position })
            {
                var link = new GameObject("Jump Link").AddComponent<NavMeshLink>();
                link.startPoint = from + toward * 2f;
                // Each link runs from 2 m to 4 m along −z, and the targets lie 7 m out, past it.
                link.endPoint = from + toward * 4f;
                // Area 2 is Unity's built-in Jump area.
                link.area = 2;
            }
            var ratTarget = AITargetManager.instance.CreateTarget(rat.transform.position + toward * 7f, AITargetManager.AITargetType.TravelTo);
            rat.ReceiveTarget(ratTarget);
            var waypoint = liam.transform.position + toward * 7f;
            PlayerAIGroupManager.instance.CreateAiTargetsForGroup(waypoint, 1f, AITargetManager.AITargetType.TravelTo);
            EngineLoop.RunSeconds(8f);
            Assert.InRange(Vector3.Distance(rat.transform.position, ratTarget.transform.position), 0f, 1f);
            Assert.InRange(Vector3.Distance(liam.transform.position, waypoint), 0f, 1.5f);
            AssertNoExceptions();
        }

        // J31: a mole refugee sent to a target past a mole link that has no dig info of its own (a NavMeshLink) gets over it
        // and walks on to the target, and later crosses a second such link too.
        [Fact]
        public void MoleRefugeeCrossesMoleLinksWithoutDigInfoAndWalksOn()
        {
            LoadManagers();
            var mole = MakeAI<Refugee_AI>("Mole", Vector3.zero);
            mole.aIRace = AIEnum.AIRace.Mole;
            mole.myRelevantTargetTypes = new List<AITargetManager.AITargetType> { AITargetManager.AITargetType.TravelTo };
            EngineLoop.RunFrames(2);

            // Links run z 2→4 and 9→11; the targets at z 6 and 13 each lie past one, so the second
            // leg crosses the second link.
            foreach (var z in new[] { 2f, 9f })
            {
                var link = new GameObject("Mole Link").AddComponent<NavMeshLink>();
                link.startPoint = new Vector3(0f, 0f, z);
                link.endPoint = new Vector3(0f, 0f, z + 2f);
                link.area = 7;
            }
            foreach (var z in new[] { 6f, 13f })
            {
                var target = AITargetManager.instance.CreateTarget(new Vector3(0f, 0f, z), AITargetManager.AITargetType.TravelTo);
                EngineLoop.RunSeconds(6f);
                Assert.InRange(Vector3.Distance(mole.transform.position, target.transform.position), 0f, 1f);
            }
            AssertNoExceptions();
        }

        // J31: the refugee's NPCMouseAnimation runs on her animator: its Forward follows her walking after the player, and
        // settles once she stands beside him.
        [Fact]
        public void TheRefugeesAnimationFollowsHerWalking()
        {
            LevelScout(PlayerManager.Character.Liam);
            var sophia = GameObject.Find("Sophia Refugee");
            var animation = sophia.GetComponent<NPCAnimation>();
            var animator = sophia.GetComponent<Animator>();
            EngineLoop.RunSeconds(3f);
            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(2f);
            // Read while the player still walks, so she is still following.
            float walking = animator.GetFloat("Forward");
            InputFeed.ReleaseControl("<Keyboard>/w");
            EngineLoop.RunSeconds(3f);
            Assert.InRange(walking, 0.5f, 1f);
            // After 3 s of standing, Forward must have settled near 0.
            Assert.InRange(animator.GetFloat("Forward"), 0f, 0.05f);
            Assert.True(animation.enabled);
            AssertNoExceptions();
        }
    }
}
