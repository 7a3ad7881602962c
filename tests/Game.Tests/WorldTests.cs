using System.Collections.Generic;
using Cinemachine;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Xunit;

namespace Game.Tests
{
    public class WorldTests : GameTest
    {
        // The timeline clip asset that carries the game's skip behaviour (its asset is data in the game's project).
        class SkipClip : PlayableAsset
        {
            public FadeTimelineController controller;
            public float jumpTo;
            public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
            {
                return ScriptPlayable<SkipTimelineBehaviour>.Create(graph, new SkipTimelineBehaviour { imageContainer = controller, jumpToTime = jumpTo });
            }
        }

        static TimelineAsset Timeline(double seconds, Object clipAsset = null)
        {
            var clip = new TimelineClip().With("m_Start", 0.0).With("m_Duration", seconds).With("m_Asset", clipAsset);
            var track = ScriptableObject.CreateInstance<PlayableTrack>().With("m_Clips", new List<TimelineClip> { clip });
            return ScriptableObject.CreateInstance<TimelineAsset>().With("m_Tracks", new List<TrackAsset> { track });
        }

        static GameObject Shown(string name, bool active)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            return go;
        }

        static SetObjectActiveStatus Show(GameObject target)
        {
            return Build<SetObjectActiveStatus>("Show " + target.name, s => { s.myType = SetObjectActiveStatus.Type.SetActive; s.myGameObjects = new List<GameObject> { target }; });
        }

        // Builds an object inactive, lets the caller set its fields as a scene would, then wakes it.
        static T Build<T>(string name, System.Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        static KeyPressActivator KeyActivator(KeyCode key, params Activatable[] targets)
        {
            return Build<KeyPressActivator>("Activator " + key, a => { a.myKey = key; a.myActivatables = new List<Activatable>(targets); });
        }

        static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineLoop.RunFrames(1);
            Input.SetKey(key, false);
        }

        static void Press(string action)
        {
            InputFeed.Press(action);
            EngineLoop.RunFrames(1);
            InputFeed.Release(action);
        }

        // J42: a key-press activator starts a camera shake; the manager drives the registered camera's noise, then stops it.
        [Fact]
        public void CameraShakeDrivesRegisteredVirtualCameraNoise()
        {
            LoadManagers();
            var vcamGo = new GameObject("PlayerVCam");
            var vcam = vcamGo.AddComponent<CinemachineVirtualCamera>();
            var noise = vcamGo.AddComponent<CinemachineBasicMultiChannelPerlin>();
            Build<ShakeableVirtualCameras>("Shakeable", s => s.myVirtualCameras = new List<CinemachineVirtualCamera> { vcam });
            var shake = Build<CameraShakeActivatable>("Shake", s => { s.amplitude = 2f; s.frequency = 3f; s.shakeDuration = 1f; });
            KeyActivator(KeyCode.K, shake);
            EngineLoop.RunFrames(1);

            Press(KeyCode.K);
            EngineLoop.RunFrames(2);
            Assert.Equal(2f, noise.m_AmplitudeGain);
            Assert.Equal(3f, noise.m_FrequencyGain);

            EngineLoop.RunSeconds(1.2f);
            Assert.Equal(0f, noise.m_AmplitudeGain);
        }

        // J42: the scout walking into a fixed-camera trigger has the level's FixedCameraManager ease the main camera onto that
        // fixed camera's pose and lens.
        [Fact]
        public void FixedCameraTriggerMovesActiveCamera()
        {
            LevelScout();
            var main = Camera.main;
            var start = main.transform.position;
            var fixedCam = new GameObject("Fixed").AddComponent<Camera>();
            fixedCam.transform.position = new Vector3(10f, 5f, 0f);
            fixedCam.fieldOfView = 40f;
            var zone = Build<BoxCollider>("Zone", z => { z.isTrigger = true; z.size = new Vector3(4f, 2f, 1f); z.transform.position = new Vector3(0f, 1f, -1.5f); });
            zone.gameObject.AddComponent<FixedCameraActivate>().activateCamera = fixedCam;
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(start, main.transform.position);

            InputFeed.PressControl("<Keyboard>/s");
            EngineLoop.RunSeconds(1f);
            InputFeed.ReleaseControl("<Keyboard>/s");
            EngineLoop.RunSeconds(4f);
            Assert.Equal(fixedCam.transform.position, main.transform.position);
            Assert.Equal(40f, main.fieldOfView);
        }

        // J42: the player camera is given the player to follow and the brain on the level's main camera shows it; a higher-priority
        // camera enabled takes the brain over, disabled gives it back.
        [Fact]
        public void BrainFollowsPlayerAndYieldsToHigherPriorityCamera()
        {
            LoadManagers();
            Singleton<PlayerManager>.instance.playerCharacter = PlayerManager.Character.Sophia;
            SceneManager.LoadScene(Scenes.Level, LoadSceneMode.Additive);
            EngineLoop.RunFrames(2);
            var brain = Camera.main.GetComponent<CinemachineBrain>();
            var follow = Build<CinemachineVirtualCamera>("PlayerCam", c => { c.Priority = 10; c.transform.position = new Vector3(0f, 2f, -4f); });
            Build<CinemachineVCamAutoAssignPlayer>("AutoAssign", a => { a.cmCamera = follow; a.assignFollow = true; });
            var overlook = Build<CinemachineVirtualCamera>("Overlook", c => { c.Priority = 20; c.transform.position = new Vector3(30f, 10f, 0f); });
            overlook.gameObject.SetActive(false);
            var player = PlayerManager.instance.player;
            Assert.Same(player.transform, follow.Follow);
            EngineLoop.RunFrames(1);

            player.transform.position += new Vector3(5f, 0f, 0f);
            EngineLoop.RunFrames(2);
            Assert.Equal(5f, brain.transform.position.x, 2);

            var toggle = Build<SetObjectActiveStatus>("Toggle", s => s.myGameObjects = new List<GameObject> { overlook.gameObject });
            KeyActivator(KeyCode.O, toggle);
            EngineLoop.RunFrames(1);
            Press(KeyCode.O);
            EngineLoop.RunFrames(1);
            Assert.Equal(overlook.transform.position, brain.transform.position);
            Press(KeyCode.O);
            EngineLoop.RunFrames(1);
            Assert.Equal(5f, brain.transform.position.x, 2);
        }

        // A ray with no maximum distance hits a sphere on its line and misses one off it.
        [Fact]
        public void RayWithoutMaximumDistanceMissesASphereOffItsLine()
        {
            var ball = new GameObject("Ball").AddComponent<SphereCollider>();
            ball.transform.position = new Vector3(3f, 0f, 10f);
            Assert.False(Physics.Raycast(new Ray(Vector3.zero, Vector3.forward), out RaycastHit hit));
            Assert.True(Physics.Raycast(new Ray(Vector3.zero, ball.transform.position), out hit));
            Assert.Same(ball, hit.collider);
        }

        // J43: a falling crate hits the ground in a physics step and plays its collision sound through MasterAudio.
        [Fact]
        public void CollisionPlaysSoundGroup()
        {
            LoadManagers();
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(10f, 1f, 10f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            var crate = Build<PlaySoundOnCollision>("Crate", s => s.collisionSound = "CrateThud");
            crate.gameObject.AddComponent<BoxCollider>();
            crate.gameObject.AddComponent<Rigidbody>();
            crate.transform.position = new Vector3(0f, 1.5f, 0f);

            EngineLoop.RunFrames(5);
            Assert.False(MasterAudio.IsSoundGroupPlaying("CrateThud"));
            EngineLoop.RunSeconds(1f);
            Assert.True(MasterAudio.IsSoundGroupPlaying("CrateThud"));
        }

        // J43: each of the scout's steps (its walk clip's events) plays the sound group of the surface under it, by the surface's
        // tag: the camp's ground, then a patch of another surface placed ahead.
        [Fact]
        public void FootstepsPlayTheSurfaceSoundGroup()
        {
            LevelScout();
            var gravel = new GameObject("Gravel") { tag = "TypeB" }.AddComponent<BoxCollider>();
            gravel.size = new Vector3(4f, 0.1f, 1f);
            gravel.transform.position = new Vector3(0f, -0.04f, 2f);
            InputFeed.SetValue("MoveVertical", 1f);
            EngineLoop.RunSeconds(0.5f);
            Assert.True(MasterAudio.IsSoundGroupPlaying("Footsteps_TypeA"));
            Assert.False(MasterAudio.IsSoundGroupPlaying("Footsteps_TypeB"));
            EngineLoop.RunSeconds(0.7f);
            Assert.True(MasterAudio.IsSoundGroupPlaying("Footsteps_TypeB"));
        }

        // J43, rumble: after the host's typed `scheme Gamepad` a pad is connected, and a rumble event sets its motors.
        [Fact]
        public void RumbleOnThePadSchemeSetsThePadsMotors()
        {
            LevelScout();
            Program.Command("scheme Gamepad");
            var rumble = Build<ActivateRumble>("Rumble", r => { r.lowFreq = 0.3f; r.highFreq = 0.6f; r.duration = 1f; });
            rumble.Activate();
            EngineLoop.RunFrames(2);
            Assert.Equal(new Vector2(0.3f, 0.6f), InputFeed.MotorSpeeds);
        }

        // J44: a pushed slide crate slides from node to node until the next node is blocked, holding its destination while it slides; arriving on a lift node carries it up.
        [Fact]
        public void SlideCrateSlidesToTheLastFreeNode()
        {
            LoadManagers();
            var nodes = new SlideCratePuzzleNode[4];
            for (int i = 0; i < 4; i++)
            {
                nodes[i] = new GameObject("Node" + i).AddComponent<SlideCratePuzzleNode>();
                nodes[i].transform.position = new Vector3(i * 2f, 0f, 0f);
            }
            for (int i = 0; i < 4; i++)
            {
                if (i < 3) nodes[i].eastNode = nodes[i + 1];
                if (i > 0) nodes[i].westNode = nodes[i - 1];
            }
            nodes[3].blocker = true;
            var upper = new GameObject("Upper").AddComponent<SlideCratePuzzleNode>();
            upper.transform.position = new Vector3(4f, 3f, 0f);
            nodes[2].activateOnBoxStay = new List<Activatable> { Build<TransferSlideCrateActivatable>("Lift", t => { t.startNode = nodes[2]; t.endNode = upper; t.animationDelay = 0.5f; }) };
            var crate = Build<SlideCrate>("Crate", c => c.startNode = nodes[0]);
            var pusher = new GameObject("Pusher");
            pusher.transform.position = new Vector3(-1f, 0f, 0f);
            EngineLoop.RunFrames(1);
            Assert.True(crate.CanBeInteractedWith());

            crate.Interact(pusher);
            Assert.True(crate.isMoving);
            Assert.Same(nodes[2], crate.GetCurrentNode());
            Assert.False(nodes[0].cratePresent);
            EngineLoop.RunSeconds(2.1f);
            Assert.False(crate.isMoving);
            Assert.Equal(4f, crate.transform.position.x, 3);

            EngineLoop.RunSeconds(0.5f);
            Assert.Same(upper, crate.GetCurrentNode());
            Assert.Equal(upper.transform.position, crate.transform.position);
            Assert.False(nodes[2].cratePresent);
            Assert.True(upper.cratePresent);
        }

        // J44: pressing a stone flips every stone sharing its creature or shape; when all are down the puzzle fires once.
        [Fact]
        public void StonePuzzleSolvesWhenAllStonesAreDown()
        {
            var manager = new GameObject("StonePuzzle").AddComponent<StonePuzzleManager>();
            StoneButtonActivatable Stone(string name, StonePuzzleManager.StoneCreatureType creature, StonePuzzleManager.StoneShapeType shape)
            {
                var stone = Build<StoneButton>(name, b => { b.myCreatureType = creature; b.myShapeType = shape; b.startUp = true; b.myCol = b.gameObject.AddComponent<BoxCollider>(); b.myPuzzleManager = manager; });
                manager.myStones.Add(stone);
                return Build<StoneButtonActivatable>("Press " + name, a => a.myStoneButton = stone);
            }
            var landCircle = Stone("LandCircle", StonePuzzleManager.StoneCreatureType.Land, StonePuzzleManager.StoneShapeType.Circle);
            Stone("SeaCircle", StonePuzzleManager.StoneCreatureType.Sea, StonePuzzleManager.StoneShapeType.Circle);
            var skySquare = Stone("SkySquare", StonePuzzleManager.StoneCreatureType.Sky, StonePuzzleManager.StoneShapeType.Square);
            var gate = Shown("Gate", false);
            manager.myActivatables.Add(Show(gate));
            KeyActivator(KeyCode.Alpha1, landCircle);
            KeyActivator(KeyCode.Alpha2, skySquare);
            EngineLoop.RunFrames(1);

            Press(KeyCode.Alpha1);
            EngineLoop.RunFrames(1);
            Assert.Equal(new[] { false, false, true }, manager.myStones.ConvertAll(s => s.inUpPosition));
            Assert.True(manager.myStones[2].myCol.enabled);
            Assert.False(gate.activeSelf);

            Press(KeyCode.Alpha2);
            EngineLoop.RunFrames(1);
            Assert.True(manager.puzzleComplete);
            Assert.True(gate.activeSelf);
        }

        // J44: in the pantry game the party's ally is given a node, and the scout's turn (InitiateTurn on ActiveScent) moves her
        // there: the node records her, she is sent to its target and walks to it, and the scout calls for attention.
        [Fact]
        public void PantryTurnSendsTheAllyToHerNode()
        {
            var scout = LevelScout(PlayerManager.Character.Liam);
            var sophia = GameObject.Find("Sophia Refugee").GetComponent<Refugee_AI>();
            PantryNode Node(string name, Vector3 at)
            {
                var node = new GameObject(name).AddComponent<PantryNode>();
                node.transform.position = at;
                node.myTarget = node.gameObject.AddComponent<AITarget>();
                node.myTarget.myType = AITargetManager.AITargetType.TravelTo;
                node.alliesPresent = new List<Refugee_AI>();
                return node;
            }
            var shelf = Node("Shelf", new Vector3(-1f, 0f, 0f));
            var jar = Node("Jar", new Vector3(-4f, 0f, 3f));
            shelf.neighbors = new List<PantryNode.PantryEdge> { new PantryNode.PantryEdge { neighbor = jar } };
            jar.neighbors = new List<PantryNode.PantryEdge> { new PantryNode.PantryEdge { neighbor = shelf } };
            shelf.alliesPresent.Add(sophia);
            var grid = new GameObject("Pantry Grid").AddComponent<PantryGrid>();
            grid.nodes = new List<PantryNode> { shelf, jar };
            var game = Build<PantryGameManager>("Pantry Game", g => { g.graph = grid; g.enemies = new List<PantryGameManager.EnemyUnit>(); g.allies = new List<PantryGameManager.AllyUnit> { new PantryGameManager.AllyUnit { ally = sophia, currentNode = shelf } }; });
            var turn = scout.gameObject.AddComponent<InitiateTurn>();
            turn.keyName = "ActiveScent";
            turn.gameManager = game;
            turn.myAnimator = scout.GetComponent<Animator>();
            var toJar = Build<PantryAssignNode>("Assign Jar", a => { a.myNode = jar; a.gameManager = game; });
            EngineLoop.RunFrames(2);

            toJar.Activate();
            Press("ActiveScent");
            Assert.Same(jar, game.allies[0].currentNode);
            Assert.Contains(jar.myTarget, sophia.targets);
            Assert.True(turn.myAnimator.GetBool("Get Attention"));
            EngineLoop.RunSeconds(5f);
            Assert.InRange(Vector3.Distance(sophia.transform.position, jar.transform.position), 0f, 1.5f);
        }

        // J44: in the pantry game a noise at the far node E sends the patrolling rat there node by node on the scout's turns (it is
        // given each node's target), and back to its patrol; a second noise at E sends it there again.
        [Fact]
        public void PantryRatInvestigatesASecondNoise()
        {
            var scout = LevelScout();
            var nodes = PantryLine(out var grid);
            var game = PantryGame(scout, nodes, grid, 0, out var unit);
            var rat = unit.enemy;
            var noise = Build<ActivatablePantryMakeNoise>("Noise at E", n => { n.myNode = nodes[4]; n.gameManager = game; });
            EngineLoop.RunFrames(2);

            Press("ActiveScent");
            EngineLoop.RunFrames(1);
            for (int round = 0; round < 2; round++)
            {
                noise.Activate();
                var visited = new List<string>();
                for (int i = 0; i < 10; i++)
                {
                    Press("ActiveScent");
                    EngineLoop.RunFrames(1);
                    visited.Add(unit.currentNode.name);
                    if (i == 4) Assert.Contains(nodes[4].myTarget, rat.targets);
                }
                Assert.Equal("A B C D E E D C B A".Split(' '), visited); // from A, where its patrol has it, out to E and back to A
            }
        }

        // The pantry nodes A, B, C, D, E in a line, each joined to the next both ways, on a grid.
        static List<PantryNode> PantryLine(out PantryGrid grid)
        {
            var nodes = new List<PantryNode>();
            foreach (var name in new[] { "A", "B", "C", "D", "E" })
            {
                var node = new GameObject(name).AddComponent<PantryNode>();
                node.transform.position = new Vector3(-4f + 2f * nodes.Count, 0f, 15f);
                node.myTarget = node.gameObject.AddComponent<AITarget>();
                node.myTarget.myType = AITargetManager.AITargetType.TravelTo;
                node.alliesPresent = new List<Refugee_AI>();
                node.neighbors = new List<PantryNode.PantryEdge>();
                if (nodes.Count > 0)
                {
                    node.neighbors.Add(new PantryNode.PantryEdge { neighbor = nodes[nodes.Count - 1] });
                    nodes[nodes.Count - 1].neighbors.Add(new PantryNode.PantryEdge { neighbor = node });
                }
                nodes.Add(node);
            }
            grid = new GameObject("Pantry Grid").AddComponent<PantryGrid>();
            grid.nodes = nodes;
            return nodes;
        }

        // The pantry game on those nodes: a rat patrolling from the node at ratNode to the next, the given allies, and the
        // scout's ActiveScent key taking the turns.
        static PantryGameManager PantryGame(PlayerMovement_Scout scout, List<PantryNode> nodes, PantryGrid grid, int ratNode, out PantryGameManager.EnemyUnit unit, params PantryGameManager.AllyUnit[] allies)
        {
            var rat = AITests.MakeAI<Rat_AI>("Pantry Rat", nodes[ratNode].transform.position);
            var enemy = new PantryGameManager.EnemyUnit { enemy = rat, currentNode = nodes[ratNode], patrolNodes = new List<PantryNode> { nodes[ratNode], nodes[ratNode + 1] } };
            var game = Build<PantryGameManager>("Pantry Game", g => { g.graph = grid; g.enemies = new List<PantryGameManager.EnemyUnit> { enemy }; g.allies = new List<PantryGameManager.AllyUnit>(allies); });
            var turn = scout.gameObject.AddComponent<InitiateTurn>();
            turn.keyName = "ActiveScent";
            turn.gameManager = game;
            unit = enemy;
            return game;
        }

        // J44: in the pantry game a noise at A while the rat is on its way to a noise at E turns it back to A on the next turns.
        [Fact]
        public void PantryRatTurnsToTheNewestNoise()
        {
            var scout = LevelScout();
            var nodes = PantryLine(out var grid);
            var game = PantryGame(scout, nodes, grid, 0, out var unit);
            var rat = unit.enemy;
            var noiseAtE = Build<ActivatablePantryMakeNoise>("Noise at E", n => { n.myNode = nodes[4]; n.gameManager = game; });
            var noiseAtA = Build<ActivatablePantryMakeNoise>("Noise at A", n => { n.myNode = nodes[0]; n.gameManager = game; });
            EngineLoop.RunFrames(2);

            Press("ActiveScent");
            EngineLoop.RunFrames(1);
            noiseAtE.Activate();
            var visited = new List<string>();
            for (int i = 0; i < 6; i++)
            {
                if (i == 3) noiseAtA.Activate();
                Press("ActiveScent");
                EngineLoop.RunFrames(1);
                visited.Add(unit.currentNode.name);
            }
            Assert.Equal("A B C C B A".Split(' '), visited); // on towards E, then back from C to the new noise at A
            Assert.Contains(nodes[0].myTarget, rat.targets);
        }

        // J44: in the pantry game a noise at E beyond a blocked edge (D to E) does not stop the turn: the party's ally still goes
        // to the node she is given.
        [Fact]
        public void PantryTurnGoesOnWhenTheNoiseIsBeyondABlockedEdge()
        {
            var scout = LevelScout(PlayerManager.Character.Liam);
            var sophia = GameObject.Find("Sophia Refugee").GetComponent<Refugee_AI>();
            var nodes = PantryLine(out var grid);
            nodes[0].alliesPresent.Add(sophia);
            var game = PantryGame(scout, nodes, grid, 2, out var unit, new PantryGameManager.AllyUnit { ally = sophia, currentNode = nodes[0] });
            var block = Build<ActivatableSetPantryEdgeStatus>("Block D-E", b => b.edgesToUpdate = new List<ActivatableSetPantryEdgeStatus.EdgeSettings> { new ActivatableSetPantryEdgeStatus.EdgeSettings { node = nodes[3], edgeIndex = 1, blocked = true }, new ActivatableSetPantryEdgeStatus.EdgeSettings { node = nodes[4], edgeIndex = 0, blocked = true } });
            var noise = Build<ActivatablePantryMakeNoise>("Noise at E", n => { n.myNode = nodes[4]; n.gameManager = game; });
            var toB = Build<PantryAssignNode>("Assign B", a => { a.myNode = nodes[1]; a.gameManager = game; });
            EngineLoop.RunFrames(2);

            block.Activate();
            noise.Activate();
            toB.Activate();
            Press("ActiveScent");
            Assert.Same(nodes[1], game.allies[0].currentNode);
            Assert.Contains(nodes[1].myTarget, sophia.targets);
        }

        // J44: the level's scout presses Interact at a pushable rock: the push sends it sliding on the ground until friction stops
        // it a little way on; asleep there, it is frozen again.
        [Fact]
        public void PushedRockSlidesToAStopAndIsFrozenAgain()
        {
            LevelScout();
            var rock = Build<PushRigidbody>("Rock", r =>
            {
                r.myRigidbody = r.gameObject.AddComponent<Rigidbody>();
                r.myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
                r.myRigidbody.useGravity = false;
                r.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
                var reach = r.gameObject.AddComponent<BoxCollider>();
                reach.isTrigger = true;
                reach.size = new Vector3(2f, 1f, 2f);
                r.pushForceMagnitude = 3f;
                r.pushDelay = 0.3f;
                r.timeToDisablePhysics = 1f;
                r.transform.position = new Vector3(0f, 0.25f, 1.1f);
            });
            EngineLoop.RunFrames(3);
            Press("Interact");
            EngineLoop.RunSeconds(1f);
            Assert.True(rock.transform.position.z > 1.5f, "z " + rock.transform.position.z);
            EngineLoop.RunSeconds(3f);
            Assert.InRange(rock.transform.position.z, 1.5f, 4f);
            Assert.Equal(RigidbodyConstraints.FreezeAll, rock.myRigidbody.constraints);
            Assert.False(rock.myRigidbody.useGravity);
        }

        // J45: a seasonal period that runs over the new year, from the day after today round to today, holds today: on start the
        // switcher fires its activatables.
        [Fact]
        public void SeasonalPeriodOverTheNewYearHoldsToday()
        {
            var today = System.DateTime.Now;
            var decorations = Shown("Winter Decorations", false);
            Build<DateTimePeriodSwitcher>("Seasonal Switch", s =>
            {
                s.With("myActivatables", new List<Activatable> { Show(decorations) });
                var periods = (System.Collections.IList)SerializedFields.Get(s, "_timePeriods");
                var period = System.Activator.CreateInstance(periods.GetType().GetGenericArguments()[0]);
                var month = System.Enum.ToObject(period.GetType().GetField("startMonth").FieldType, today.Month);
                int endDay = System.Math.Min(today.Day, 30);
                periods.Add(period.With("startMonth", month).With("startDay", endDay + 1).With("endMonth", month).With("endDay", endDay));
            });
            EngineLoop.RunFrames(1);
            Assert.True(decorations.activeSelf);
        }

        // J44: the level's scout takes hold of a tumblable crate's near side with Interact: the crate's top and bottom sides go
        // out as it checks which side is up, and the scout still pushes it with W; a second press lets go and gives movement back.
        [Fact]
        public void TumblableCrateStaysHeldWhileItsOtherSidesSwitch()
        {
            LevelScout();
            var crate = new GameObject("Crate");
            crate.SetActive(false);
            crate.transform.position = new Vector3(0f, 0.4f, 1.2f);
            var body = crate.AddComponent<Rigidbody>();
            body.isKinematic = true;
            crate.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
            var tumblable = crate.AddComponent<TumblableObject>().With("myRigidbody", body);
            var sides = new TumblableObjectTrigger[6];
            for (int i = 0; i < 6; i++)
            {
                var side = new GameObject("Side " + "ABCDEF"[i]);
                side.transform.SetParent(crate.transform, false);
                sides[i] = side.AddComponent<TumblableObjectTrigger>();
                sides[i].myTumblableObject = tumblable;
                sides[i].objectToMove = crate;
                sides[i].myRB = body;
                sides[i].movingRBConstraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
                tumblable.With("side" + "ABCDEF"[i], sides[i]);
            }
            sides[0].transform.localPosition = new Vector3(0f, 0f, -0.4f);
            var reach = sides[0].gameObject.AddComponent<BoxCollider>();
            reach.isTrigger = true;
            reach.size = new Vector3(1f, 2f, 2f);
            sides[0].gameObject.AddComponent<ActivateActivatable>().myActivatables.Add(sides[0]);
            crate.SetActive(true);
            EngineLoop.RunFrames(3);

            Press("Interact");
            EngineLoop.RunSeconds(0.5f);
            Assert.False(sides[4].gameObject.activeSelf);
            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(0.5f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            Assert.True(crate.transform.position.z > 1.4f, "z " + crate.transform.position.z);

            Press("Interact");
            EngineLoop.RunFrames(5);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Assert.True(body.isKinematic);
        }

        // J44 (J6): a pushable rock nobody holds keeps its rigidbody kinematic and frozen through a checkpoint reset, and its
        // let-go activatables stay quiet.
        [Fact]
        public void UnheldPushableStaysFrozenThroughACheckpointReset()
        {
            LevelScout();
            var letGo = Shown("Let Go", false);
            var rock = Build<PushableObject>("Rock", p =>
            {
                p.objectToMove = p.gameObject;
                p.myRB = p.gameObject.AddComponent<Rigidbody>();
                p.myRB.isKinematic = true;
                p.myRB.constraints = RigidbodyConstraints.FreezeAll;
                p.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
                p.disconnectActivatables = new List<Activatable> { Show(letGo) };
                p.transform.position = new Vector3(3f, 0.25f, 3f);
            });
            EngineLoop.RunFrames(3);

            new GameObject("Reset").AddComponent<ResetToCheckpoint>().Activate();
            EngineLoop.RunSeconds(3f);
            Assert.True(rock.myRB.isKinematic);
            Assert.Equal(RigidbodyConstraints.FreezeAll, rock.myRB.constraints);
            Assert.False(letGo.activeSelf);
        }

        // J45: a fog activatable blends the scene fog to its settings over time.
        [Fact]
        public void FogBlendsToActivatedSettings()
        {
            RenderSettings.fogDensity = 0f;
            RenderSettings.fogColor = Color.black;
            var fog = Build<FogSettingsActivatable>("Fog", f => f.With("fogColor", Color.white).With("fogMode", FogMode.Linear)
                .With("fogDensity", 0.2f).With("fogEndDistance", 50f).With("changeOverTime", true).With("timeToChange", 1f));
            KeyActivator(KeyCode.G, fog);
            EngineLoop.RunFrames(1);

            Press(KeyCode.G);
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
            Assert.InRange(RenderSettings.fogDensity, 0.05f, 0.15f);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(0.2f, RenderSettings.fogDensity, 3);
            Assert.Equal(Color.white, RenderSettings.fogColor);
            Assert.Equal(50f, RenderSettings.fogEndDistance, 3);
        }

        // J45: the level's scout presses Interact at a locked door's handle: without the key flag the door rattles and stays
        // shut; with it the door unlocks and opens, and the next press closes and locks it again.
        [Fact]
        public void LockedDoorOpensOnlyWithKeyFlag()
        {
            LevelScout();
            var animator = new GameObject("Door").AddComponent<Animator>();
            var door = Build<LockableDoor>("Door", d => { d.myAnimator = animator; d.With("m_Locked", true); d.doorOpenFailSound = "DoorRattle"; });
            var handle = Build<DoorControl>("Handle", c => { c.myDoor = door; c.lockableSide = true; c.keyFlags = new List<FlagRequierment> { new FlagRequierment { key = "HasCellarKey" } }; });
            handle.transform.position = new Vector3(0f, 0.5f, 0.5f);
            handle.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            EngineLoop.RunFrames(3);
            void Tap(string action) { Press(action); EngineLoop.RunFrames(5); }

            Tap("Interact");
            Assert.False(door.open);
            Assert.True(MasterAudio.IsSoundGroupPlaying("DoorRattle"));

            LevelManager.instance.SetLevelFlag("HasCellarKey", true);
            Tap("Interact");
            Assert.True(door.open);
            Assert.False(door.locked);
            Assert.True(animator.GetBool("Open"));

            Tap("Interact");
            Assert.False(door.open);
            Assert.True(door.locked);
        }

        // J45: the level's scout picks up a barrel with Interact and carries it; a second press puts it down: let go, it falls to
        // the ground under it.
        [Fact]
        public void ReleasedBarrelFallsToTheGround()
        {
            var scout = LevelScout();
            var barrel = Build<PickUpRigidbody>("Barrel", b =>
            {
                b.myRigidbody = b.gameObject.AddComponent<Rigidbody>();
                b.myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
                b.myRigidbody.useGravity = false;
                b.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
                b.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                b.heldPosition = new Vector3(0f, 0.5f, 0.3f);
                b.minGroundAngleForPhysics = 30f;
                b.timeToDisablePhysics = 1f;
                b.castingMask = 1;
                b.transform.position = new Vector3(0f, 0.15f, 0.6f);
            });
            EngineLoop.RunFrames(3);

            Press("Interact");
            Assert.Same(scout.transform, barrel.transform.parent);
            EngineLoop.RunSeconds(1f);
            Press("Interact");
            Assert.Null(barrel.transform.parent);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(0.15f, barrel.transform.position.y, 2);
        }

        // J46: renderers hide when the main camera comes close and while force-hidden, and show again when it leaves.
        [Fact]
        public void RendererTogglesByCameraDistance()
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -20f);
            var rendererGo = new GameObject("Bush");
            var mesh = rendererGo.AddComponent<MeshRenderer>();
            var toggle = Build<ToggleRendererByDistance>("Toggle", t => { t.minimumDistance = 5f; t.myRenderers = new List<Renderer> { mesh }; });
            EngineLoop.RunFrames(2);
            Assert.True(mesh.enabled);

            camera.transform.position = new Vector3(0f, 0f, -2f);
            EngineLoop.RunFrames(1);
            Assert.False(mesh.enabled);

            camera.transform.position = new Vector3(0f, 0f, -20f);
            EngineLoop.RunFrames(1);
            Assert.True(mesh.enabled);

            toggle.ForceHideRenderers(toggle);
            EngineLoop.RunFrames(1);
            Assert.False(mesh.enabled);
        }

        // J46: objects of a culling group are off until the main camera sees their sphere, and off again when it looks away.
        [Fact]
        public void CullingGroupTogglesObjectsByVisibility()
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            var hut = Shown("Hut", true);
            Build<CullingGroupByActiveState>("Culler", c => { c.cullingRadius = 2f; c.objectsToCull = new List<GameObject> { hut }; c.transform.position = new Vector3(0f, 0f, 20f); });
            Assert.False(hut.activeSelf);

            EngineLoop.RunFrames(2);
            Assert.True(hut.activeSelf);

            camera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            EngineLoop.RunFrames(2);
            Assert.False(hut.activeSelf);
        }

        // J47: an activated cinematic locks controls, plays its timeline, then gives control back and moves the level's scout to its end spot.
        [Fact]
        public void CinematicPlaysTimelineThenReturnsControl()
        {
            var player = LevelScout().GetComponent<Animator>();
            var director = Build<PlayableDirector>("Director", d => d.With("m_PlayableAsset", Timeline(2.0)).With("m_PlayOnAwake", false));
            var endSpot = new GameObject("EndSpot").transform;
            endSpot.position = new Vector3(-4f, 0f, 1f);
            var cinematic = Build<PlayCinematic>("Cinematic", c => { c.myDirector = director; c.playerAnimator = player; c.playerEndSpot = endSpot; });
            KeyActivator(KeyCode.C, cinematic);
            EngineLoop.RunFrames(1);

            Press(KeyCode.C);
            Assert.False(ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            EngineLoop.RunSeconds(1f);
            Assert.Equal(PlayState.Playing, director.state);
            EngineLoop.RunSeconds(2f);
            Assert.Equal(PlayState.Paused, director.state);
            Assert.True(ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Assert.Equal(endSpot.position, player.transform.position);
        }
    
        // J47: pressing ContinueDialog during a cutscene fades it, jumps to the skip point, and fires the "skipped" list, not the "watched" one.
        [Fact]
        public void SkippedCutsceneJumpsAheadAndFiresSkippedActivatables()
        {
            LoadManagers();
            var fade = Build<FadeTimelineController>("Fade", f => { f.canvas = new GameObject("Canvas").AddComponent<CanvasGroup>(); f.audioSource = new GameObject("Audio").AddComponent<AudioSource>(); f.fadeSeconds = 0.5f; });
            var clip = ScriptableObject.CreateInstance<SkipClip>();
            clip.controller = fade;
            clip.jumpTo = 9f;
            GameObject skipped = Shown("Skipped", false), watched = Shown("Watched", false);
            var director = Build<PlayableDirector>("Cutscene", d => d.With("m_PlayableAsset", Timeline(10.0, clip)).With("m_PlayOnAwake", false));
            var after = Build<ActivateActivatablesAfterCutscene>("After", a => { a.myDirector = director; a.skippedCutsceneActivatables = new List<Activatable> { Show(skipped) }; a.unskippedCutsceneActivatables = new List<Activatable> { Show(watched) }; });
            director.Play();
            EngineLoop.RunSeconds(1f);

            Press("ContinueDialog");
            EngineLoop.RunSeconds(1f);
            Assert.InRange(director.time, 9.0, 10.0);
            Assert.Equal(0f, fade.canvas.alpha);
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(PlayState.Paused, director.state);
            Assert.True(skipped.activeSelf);
            Assert.False(watched.activeSelf);
        }

        // J47: after a won button mash the next timeline's mash starts from rest: without a press its timeline does not play on
        // to the mash's end and does not win.
        [Fact]
        public void NextButtonMashDoesNotWinWithoutPresses()
        {
            LevelScout();
            var first = Build<PlayableDirector>("First Cutscene", d => d.With("m_PlayableAsset", Timeline(4.0)).With("m_PlayOnAwake", false));
            var second = Build<PlayableDirector>("Second Cutscene", d => d.With("m_PlayableAsset", Timeline(4.0)).With("m_PlayOnAwake", false));
            var won = Shown("Won", false);
            var wonAgain = Shown("Won Again", false);
            var mash = Build<TimelineButtonMash>("Button Mash", m => { m.buttonName = "Interact"; m.endMashTime = 2f; m.successActivatable = Show(won); });
            first.Play();
            EngineLoop.RunSeconds(0.5f);
            mash.StartButtonMash(first);
            for (int i = 0; i < 50 && !won.activeSelf; i++)
            {
                Press("Interact");
                EngineLoop.RunFrames(4);
            }
            Assert.True(won.activeSelf);

            mash.successActivatable = Show(wonAgain);
            second.Play();
            EngineLoop.RunSeconds(1.7f);
            double start = second.time;
            mash.StartButtonMash(second);
            EngineLoop.RunSeconds(1f);
            Assert.False(wonAgain.activeSelf);
            Assert.InRange(second.time, start - 0.01, start + 0.01);
        }

        // J47: a timeline's button mash (started as its signal does) shows the HUD's mash prompt; mashing Interact plays the
        // timeline on to the mash's end, which fires its activatable and puts the prompt away.
        [Fact]
        public void ButtonMashShowsItsPromptUntilTheMashIsWon()
        {
            LevelScout();
            var director = Build<PlayableDirector>("Cutscene", d => d.With("m_PlayableAsset", Timeline(4.0)).With("m_PlayOnAwake", false));
            var won = Shown("Won", false);
            var mash = Build<TimelineButtonMash>("Button Mash", m => { m.buttonName = "Interact"; m.endMashTime = 2f; m.successActivatable = Show(won); m.dummyInteractable = m.gameObject.AddComponent<Interactable>(); });
            var prompt = WorldspaceIconManager.instance.myInteractionMashIcon;
            director.Play();
            EngineLoop.RunSeconds(0.5f);
            mash.StartButtonMash(director);
            EngineLoop.RunFrames(1);
            Assert.True(prompt.gameObject.activeInHierarchy && prompt.showing);
            Assert.False(prompt.myAnimator.GetBool("Hidden"));

            for (int i = 0; i < 50 && !won.activeSelf; i++)
            {
                Press("Interact");
                EngineLoop.RunFrames(4);
            }
            Assert.True(won.activeSelf);
            Assert.Equal(PlayState.Playing, director.state);
            Assert.False(prompt.showing);
        }

        // J44: each press that its activator passes on raises the mash lift's level, and the platform climbs at its speed
        // per second, whatever the frame rate (here the first frame is short).
        [Fact]
        public void ButtonMashLiftClimbsAtItsSpeedWhateverTheFrameRate()
        {
            var platform = new GameObject("Platform");
            var top = new GameObject("Top");
            top.transform.position = new Vector3(0f, 5f, 0f);
            var lift = Build<ActivateOnButtonMash>("Lift", m => { m.myDirector = m.gameObject.AddComponent<PlayableDirector>(); m.objectToMove = platform.transform; m.startLocation = new GameObject("Bottom").transform; m.endLocation = top.transform; });
            float frameTime = EngineLoop.FrameTime;
            EngineLoop.FrameTime = 0.001f;
            try { EngineLoop.RunFrames(1); }
            finally { EngineLoop.FrameTime = frameTime; }

            for (int i = 0; i < 50; i++)
            {
                lift.Activate();
                EngineLoop.RunFrames(1);
            }
            Assert.InRange(platform.transform.position.y, 0.5f, 5f);
        }
    }
}
