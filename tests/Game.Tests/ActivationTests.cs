/*
 * Tests for the level's activation components, each built in code on fresh GameObjects and driven
 * by stepping EngineLoop through seconds or frames. Activators (trigger zones, keys, buttons,
 * timers) fire lists of Activatable components, and sequence, counter and conditional activatables
 * pick which list to run. Probe counts how often each is reached, and the asserts compare those
 * counts. Tests that use the level's scout start from LevelScout, and the others call LoadManagers
 * before building anything. Ball and PressKey are shared helpers for physics and key input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its whole scene itself, so no test depends on objects another test left
    /// behind.
    /// </summary>
    public class ActivationTests : GameTest
    {
        // Counts its activations, as any Activatable a scene links to.
        class Probe : Activatable
        {
            /// <summary>
            /// Public so the tests can assert on it directly after running the engine loop.
            /// </summary>
            public int count;
            /// <summary>
            /// Only the override is counted, so a count shows the activation got through whatever
            /// the base class does first, such as the delay checked in the trigger test.
            /// </summary>
            protected override void VirtualActivate() { count++; }
        }

        /// <summary>
        /// The name only labels the GameObject, and every probe starts at count zero.
        /// </summary>
        static Probe MakeProbe(string name = "Probe")
        {
            // Each probe gets its own GameObject, so probes never share state.
            return new GameObject(name).AddComponent<Probe>();
        }

        /// <summary>
        /// Makes a falling sphere: the Rigidbody gives it gravity, and the 0.25 radius is used in
        /// the heights below (a ball at y 0.3 rests with its bottom at 0.05).
        /// </summary>
        static GameObject Ball(string tag, Vector3 position)
        {
            // The tag is set here because the physics activators in these tests may check the tag
            // of whatever enters them.
            var ball = new GameObject("Ball " + tag) { tag = tag };
            ball.transform.position = position;
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<SphereCollider>().radius = 0.25f;
            return ball;
        }

        // J14: a PhysicsEventActivator's trigger collider fires its activatable (after the activatable's delay) when the level's
        // scout steps into it in a physics step; a ball (untagged) doesn't fire it, and numActivates runs out.
        [Fact]
        public void PhysicsTriggerFiresItsActivatableAfterTheDelay()
        {
            // The scout is placed into the zone below to trigger it.
            var scout = LevelScout();
            var probe = MakeProbe();
            probe.delay = 0.5f;
            var zone = new GameObject("Trigger Zone");
            // With size (2, 1, 2) the zone spans x from -5 to -3, y from 0 to 1 and z from -1 to
            // 1.
            zone.transform.position = new Vector3(-4f, 0.5f, 0f);
            var box = zone.AddComponent<BoxCollider>();
            box.size = new Vector3(2f, 1f, 2f);
            box.isTrigger = true;
            var activator = zone.AddComponent<PhysicsEventActivator>();
            // One activation allowed: after firing, the activator's count is expected to drop to
            // zero, and re-entering does nothing.
            activator.numActivates = 1;
            activator.myActivatables = new List<Activatable> { probe };

            // The ball starts inside the zone at y 0.8, yet the probe stays at zero for two
            // seconds.
            Ball("Untagged", new Vector3(-4f, 0.8f, 0f));
            EngineLoop.RunSeconds(2f);
            Assert.Equal(0, probe.count);

            // The scout is placed inside the zone's footprint at its bottom face.
            scout.transform.position = new Vector3(-4f, 0f, 0f);
            // At 0.4 s the 0.5 s delay has not yet run out, so nothing has fired.
            EngineLoop.RunSeconds(0.4f);
            Assert.Equal(0, probe.count);
            // At 1.4 s in total the delay has passed, so the count reaches one.
            EngineLoop.RunSeconds(1f);
            Assert.Equal(1, probe.count);
            Assert.Equal(0, activator.numActivates);

            // Leaving and re-entering the zone checks that a spent activator stays spent.
            scout.transform.position = Vector3.zero;
            EngineLoop.RunSeconds(0.5f);
            scout.transform.position = new Vector3(-4f, 0f, 0f);
            EngineLoop.RunSeconds(2f);
            Assert.Equal(1, probe.count);
        }
    
        /// <summary>
        /// One frame down, then one frame up, so the next call starts from a released key and
        /// counts as a new press.
        /// </summary>
        static void PressKey(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineLoop.RunFrames(1);
            Input.SetKey(key, false);
            EngineLoop.RunFrames(1);
        }

        // J15: key presses through a KeyPressActivator step an ActivatableSequence: a locked step holds it until
        // unlocked, and a looping sequence starts over at the first step.
        [Fact]
        public void KeyPressesStepALoopingSequenceThatWaitsAtALockedStep()
        {
            LoadManagers();
            var first = MakeProbe("First");
            var second = MakeProbe("Second");
            // The sequence is built with With, given "currentStep" and -1. The presses below are
            // then expected to start at the first step.
            var sequence = new GameObject("Sequence").AddComponent<ActivatableSequence>().With("currentStep", -1);
            // With -1 loops the sequence keeps starting over, which the fourth press relies on.
            sequence.numLoops = -1;
            sequence.sequenceSteps = new List<ActivatableSequence.ActivatableSequenceStep>
            {
                new ActivatableSequence.ActivatableSequenceStep { stepActivatables = new List<Activatable> { first } },
                new ActivatableSequence.ActivatableSequenceStep { stepActivatables = new List<Activatable> { second }, locked = true },
            };
            var keys = new GameObject("Keys").AddComponent<KeyPressActivator>();
            keys.myKey = KeyCode.G;
            keys.myActivatables = new List<Activatable> { sequence };
            // One frame lets the new components start before any key is pressed.
            EngineLoop.RunFrames(1);

            // Press 1 runs the first step. Press 2 reaches the locked second step, which holds, so
            // second stays at zero.
            PressKey(KeyCode.G);
            PressKey(KeyCode.G);
            Assert.Equal((1, 0), (first.count, second.count));
            // Index 1 is the second step, the locked one.
            sequence.UnlockStep(1);
            // Press 3 runs the now unlocked second step. Press 4 wraps back to the first step,
            // giving (2, 1).
            PressKey(KeyCode.G);
            PressKey(KeyCode.G);
            Assert.Equal((2, 1), (first.count, second.count));
        }
    
        /// <summary>
        /// Adds a component and configures it in one expression, so many activatables can sit on
        /// the same GameObject and go straight into a list.
        /// </summary>
        static T On<T>(GameObject go, System.Action<T> setup) where T : Component
        {
            // Every component added here lands on the same GameObject passed in, so one object can
            // carry a whole list of activatables.
            var c = go.AddComponent<T>();
            setup(c);
            return c;
        }

        // J17: the Interact button, through a ButtonPressActivator and ActivateActivates, runs the Set* activatables of a
        // gate: the bar hides, its collider turns off, the crate drops (rigidbody no longer kinematic), the door opens,
        // the animator bool is set, the guard script is disabled, the lever is rescaled and the dolly cart moves on.
        [Fact]
        public void InteractButtonRunsTheSetActivatablesOfAGate()
        {
            LoadManagers();
            var gate = new GameObject("Gate");
            var bar = new GameObject("Bar");
            var wall = bar.AddComponent<BoxCollider>();
            var crate = new GameObject("Crate");
            crate.transform.position = new Vector3(0f, 5f, 0f);
            var body = crate.AddComponent<Rigidbody>();
            body.isKinematic = true;
            var door = new GameObject("Door").AddComponent<Door>();
            door.myAnimator = door.gameObject.AddComponent<Animator>();
            var guard = new GameObject("Guard").AddComponent<KeyPressActivator>();
            // The cart's position should end up as the 7 set further down, which is checked
            // through m_Position at the end.
            var cart = new GameObject("Cart").AddComponent<Cinemachine.CinemachineDollyCart>();
            var fan = gate.AddComponent<ActivateActivates>();
            fan.activates = new List<Activatable>
            {
                On<SetObjectActiveStatus>(gate, a => { a.myType = SetObjectActiveStatus.Type.Toggle; a.myGameObjects = new List<GameObject> { bar }; }),
                On<SetColliderEnabledStatus>(gate, a => { a.myType = SetColliderEnabledStatus.Type.SetDisabled; a.myColliders = new List<Collider> { wall }; }),
                On<SetRigidbodyProps>(gate, a => { a.myRB = body; a.useGravity = true; }),
                On<SetDoorStateActivatable>(gate, a => { a.myDoor = door; a.openedStateChange = SetDoorStateActivatable.DoorOpenedStateChange.Open; }),
                On<SetAnimatorBool>(gate, a => { a.myAnimator = door.myAnimator; a.valueName = "Rattle"; a.newValue = true; }),
                On<SetScriptActiveStatus>(gate, a => { a.myType = SetObjectActiveStatus.Type.SetInactive; a.myComponents = new List<Component> { guard }; }),
                On<SetGameObjectScale>(gate, a => { a.setObjectSize = bar; a.setLocalScale = new Vector3(2f, 2f, 2f); }),
                On<SetDollyCartValues>(gate, a => { a.myDollyCart = cart; a.setPosition = true; a.newPosition = 7f; }),
            };
            // The button only reaches the fan-out, and the fan-out runs all eight Set*
            // activatables.
            var button = gate.AddComponent<ButtonPressActivator>();
            button.buttonName = "Interact";
            button.myActivatables = new List<Activatable> { fan };
            EngineLoop.RunFrames(1);

            // Press for one frame, then release; the half second that follows gives the freed
            // crate time to fall below its start height of 5.
            InputFeed.Press("Interact");
            EngineLoop.RunFrames(1);
            InputFeed.Release("Interact");
            EngineLoop.RunSeconds(0.5f);
            Assert.False(bar.activeSelf);
            Assert.False(wall.enabled);
            Assert.False(body.isKinematic);
            Assert.True(crate.transform.position.y < 5f);
            // Opening the door is also expected to set the animator's "Open" bool, next to the
            // "Rattle" bool set directly.
            Assert.True(door.open && door.myAnimator.GetBool("Open") && door.myAnimator.GetBool("Rattle"));
            Assert.False(guard.enabled);
            Assert.Equal(new Vector3(2f, 2f, 2f), bar.transform.localScale);
            Assert.Equal(7f, cart.m_Position);
        }
    
        // J15 rules: an exact multi-condition fires only on its Nth activation, a counter fires per activation down to
        // zero and once at zero, a revolving list takes its lists in turn, and a timer fires its set number of times.
        [Fact]
        public void CountingActivatablesFireOnTheirCount()
        {
            LoadManagers();
            var multiHit = MakeProbe();
            var multi = new GameObject("Multi").AddComponent<ActivatableMultiCondition>();
            // With an exact count of two, three activations fire it only on the second one.
            multi.activationsRequired = 2;
            multi.requireExactActivations = true;
            multi.activatables = new List<Activatable> { multiHit };
            var perHit = MakeProbe();
            var zeroHit = MakeProbe();
            var counter = new GameObject("Counter").AddComponent<ActivateBasedOnCounter>();
            // Three activations against a start of 2 are expected to give two per-activation hits
            // and one at-zero hit.
            counter.activations = 2;
            counter.activatablesPerActivation = new List<Activatable> { perHit };
            counter.activatablesAtZero = new List<Activatable> { zeroHit };
            var a = MakeProbe();
            var b = MakeProbe();
            var revolving = new GameObject("Revolving").AddComponent<RevolvingActivatableList>();
            revolving.rotatingList = new List<RevolvingActivatableList.ActivatableList>
            {
                new RevolvingActivatableList.ActivatableList { activatables = new List<Activatable> { a } },
                new RevolvingActivatableList.ActivatableList { activatables = new List<Activatable> { b } },
            };
            var ticks = MakeProbe();
            var timer = new GameObject("Timer").AddComponent<ActivateOnTimer>();
            timer.myActivatables = new List<Activatable> { ticks };
            timer.numTimesToActivate = 2;
            // Equal minimum and maximum give a fixed 0.5 s interval, so two ticks fit well inside
            // the three seconds run below.
            timer.minTime = timer.maxTime = 0.5f;
            EngineLoop.RunFrames(1);

            // The same three calls run on each counting activatable, so each gets exactly three
            // activations.
            for (int i = 0; i < 3; i++)
            {
                multi.Activate();
                counter.Activate();
                // Three turns over two lists go a, b, a, giving (2, 1).
                revolving.Activate();
            }
            timer.Activate();
            EngineLoop.RunSeconds(3f);
            Assert.Equal(1, multiHit.count);
            Assert.Equal((2, 1), (perHit.count, zeroHit.count));
            Assert.Equal((2, 1), (a.count, b.count));
            Assert.Equal(2, ticks.count);
            // After its two ticks the timer is expected to have stopped by itself.
            Assert.False(timer.timerRunning);
        }

        // J15 rules: flag-requirement lists go by the number of level flags met, the control-scheme list by the current
        // scheme, the per-player list by the chosen character; an Activator's required flag holds it back until set.
        [Fact]
        public void ConditionalActivatablesPickTheirListFromFlagsSchemeAndPlayer()
        {
            LoadManagers();
            var level = Singleton<LevelManager>.instance;
            // The same requirement gates both the flag-count list and the Activator below, so
            // setting "gate" changes both.
            var flag = new FlagRequierment { key = "gate", comparisonType = FlagRequierment.ComparisonType.IsTrue };
            var none = MakeProbe();
            var one = MakeProbe();
            var byFlags = new GameObject("Flags").AddComponent<ActivateBasedOnFlagRequirementsMet>();
            // The "bridge" requirement is never met here, so at most one requirement counts as
            // met.
            byFlags.flagsRequirements = new List<FlagRequierment> { flag, new FlagRequierment { key = "bridge", value = 2 } };
            byFlags.requirementsToActivatablesAssociations = new List<ActivateBasedOnFlagRequirementsMet.NumFlagRequirementToActivatablesAssociator>
            {
                new ActivateBasedOnFlagRequirementsMet.NumFlagRequirementToActivatablesAssociator { numRequirementsMet = 0, activatables = new List<Activatable> { none } },
                new ActivateBasedOnFlagRequirementsMet.NumFlagRequirementToActivatablesAssociator { numRequirementsMet = 1, activatables = new List<Activatable> { one } },
            };
            var pad = MakeProbe();
            var keyboard = MakeProbe();
            var byScheme = new GameObject("Scheme").AddComponent<ActivateBasedOnControlScheme>();
            byScheme.controlSchemes = new List<ActivateBasedOnControlScheme.ControlSchemeActivations>
            {
                new ActivateBasedOnControlScheme.ControlSchemeActivations { scheme = "Xbox", activatables = new List<Activatable> { pad } },
                new ActivateBasedOnControlScheme.ControlSchemeActivations { scheme = "Keyboard", activatables = new List<Activatable> { keyboard } },
            };
            var sophia = MakeProbe();
            var liam = MakeProbe();
            var byPlayer = new GameObject("Player").AddComponent<ActivateBasedOnPlayer>();
            byPlayer.sophiaActivatables = new List<Activatable> { sophia };
            byPlayer.liamActivatables = new List<Activatable> { liam };
            var gated = MakeProbe();
            var activator = new GameObject("Gated").AddComponent<Activator>();
            activator.requiredFlags = new List<FlagRequierment> { flag };
            activator.myActivatables = new List<Activatable> { gated };

            // With no flags set, zero requirements are met and the "none" list runs.
            byFlags.Activate();
            Assert.False(activator.TryActivateActivatables());
            // Once "gate" is true, one requirement is met: the next call runs the "one" list and
            // the Activator no longer holds back.
            level.SetLevelFlag("gate", true);
            byFlags.Activate();
            Assert.True(activator.TryActivateActivatables());
            Assert.Equal((1, 1, 1), (none.count, one.count, gated.count));

            // The first call, before any scheme is set, is expected to reach the Keyboard list.
            // After switching to Xbox the pad list runs, giving one hit each.
            byScheme.Activate();
            InputFeed.SetControlScheme("Xbox");
            byScheme.Activate();
            Assert.Equal((1, 1), (keyboard.count, pad.count));

            // With the character set, only that character's list runs and the other stays at zero.
            PlayerManager.instance.playerCharacter = PlayerManager.Character.Liam;
            byPlayer.Activate();
            Assert.Equal((0, 1), (sophia.count, liam.count));
        }
    
        // J14 rules: a pressure plate (PhysicsEventDelayedActivator) fires only once the scout has stayed on it for its
        // activation time; a collision activator with a force threshold ignores a soft landing and fires on a hard one.
        [Fact]
        public void PlateWaitsForTheStayAndBellWaitsForTheForce()
        {
            var scout = LevelScout();
            var plateHit = MakeProbe();
            var plate = new GameObject("Plate");
            plate.transform.position = new Vector3(-4f, 0.5f, 0f);
            var plateBox = plate.AddComponent<BoxCollider>();
            plateBox.size = new Vector3(2f, 1f, 2f);
            plateBox.isTrigger = true;
            var stay = plate.AddComponent<PhysicsEventDelayedActivator>();
            // The scout must stay for one second before the plate fires.
            stay.activationTime = 1f;
            stay.myActivatables = new List<Activatable> { plateHit };
            var bellHit = MakeProbe();
            var bell = new GameObject("Bell");
            bell.transform.position = new Vector3(10f, 0.5f, 0f);
            // Not a trigger, so balls actually land on the bell; its top face is at y 1.
            bell.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
            var force = bell.AddComponent<PhysicsEventActivator>();
            // Collision enter is used here, unlike the trigger-based first test.
            force.triggerTime = PhysicsEventActivator.TriggerTime.OnCollisionEnter;
            force.requiredTriggeringObjectTag = "";
            // Only an impact above this threshold fires the bell, which is how a soft landing is
            // told from a hard one.
            force.forceThreshold = 1000f;
            force.myActivatables = new List<Activatable> { bellHit };

            scout.transform.position = new Vector3(-4f, 0f, 0f);
            // This ball's bottom starts at 1.05, only 0.05 above the bell, so it settles with a
            // soft landing.
            Ball("Untagged", new Vector3(10f, 1.3f, 0f));
            // At 0.8 s the plate's one-second stay has not passed, and the soft landing has not
            // fired the bell.
            EngineLoop.RunSeconds(0.8f);
            Assert.Equal((0, 0), (plateHit.count, bellHit.count));
            // At 1.4 s in total the stay has passed and the plate fires once.
            EngineLoop.RunSeconds(0.6f);
            Assert.Equal(1, plateHit.count);

            // Dropped from y 6, this ball falls about 4.75 before it hits, hard enough to fire the
            // bell once.
            Ball("Untagged", new Vector3(10.7f, 6f, 0f));
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(1, bellHit.count);
        }
    
        // J17 rules: toggles flip back on a second activation (objects, scripts and colliders, animator bools, door lock
        // and opening), and turning a floor into a trigger lets a resting ball fall through it.
        [Fact]
        public void TogglesFlipBackAndATriggerFloorDropsTheBall()
        {
            LoadManagers();
            var gate = new GameObject("Switch");
            var lamp = new GameObject("Lamp");
            var guard = new GameObject("Guard").AddComponent<KeyPressActivator>();
            guard.transform.position = new Vector3(10f, 0f, 0f);
            // The fence sits on the guard's own GameObject, so the script toggle below also
            // switches this collider.
            var fence = guard.gameObject.AddComponent<BoxCollider>();
            var anim = new GameObject("Anim").AddComponent<Animator>();
            // The door is built through With, given "m_Locked" and true, so the first door toggle
            // is expected to unlock and open it.
            var door = new GameObject("Door").AddComponent<LockableDoor>().With("m_Locked", true);
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            // Size (4, 1, 4) at y -0.5 puts the floor's top face at y 0.
            floor.size = new Vector3(4f, 1f, 4f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var toggles = new List<Activatable>
            {
                On<ToggleActiveObjects>(gate, a => { a.myType = SetObjectActiveStatus.Type.Toggle; a.myGameObjects = new List<GameObject> { lamp }; }),
                On<ToggleEnabledForScript>(gate, a => { a.script = guard; a.toggleCollider = fence; }),
                On<ToggleAnimatorBool>(gate, a => { a.myAnimator = anim; a.valueName = "Lit"; }),
                On<SetDoorStateActivatable>(gate, a => { a.myDoor = door; a.lockedStateChange = SetDoorStateActivatable.DoorLockedStateChange.Toggle; a.openedStateChange = SetDoorStateActivatable.DoorOpenedStateChange.Toggle; }),
            };
            var ball = Ball("Untagged", new Vector3(0f, 0.3f, 0f));
            // Half a second lets the ball settle on the solid floor before anything is toggled.
            EngineLoop.RunSeconds(0.5f);
            Assert.True(ball.transform.position.y > 0.2f);

            // Activate is called directly with no frames in between, and the asserts right after
            // expect every flip to have happened already.
            toggles.ForEach(t => t.Activate());
            Assert.Equal((false, false, false), (lamp.activeSelf, guard.enabled, fence.enabled));
            Assert.True(anim.GetBool("Lit") && door.open && !door.locked);
            // A second activation is expected to restore every starting state.
            toggles.ForEach(t => t.Activate());
            Assert.Equal((true, true, true), (lamp.activeSelf, guard.enabled, fence.enabled));
            Assert.True(!anim.GetBool("Lit") && !door.open && door.locked);

            // Toggling the floor to a trigger removes its support, so within half a second the
            // ball drops below the floor's bottom at -1 + 0.5 = -0.5.
            On<SetColliderTriggerStatus>(gate, a => { a.myType = SetColliderTriggerStatus.Type.Toggle; a.myColliders = new List<Collider> { floor }; }).Activate();
            EngineLoop.RunSeconds(0.5f);
            Assert.True(ball.transform.position.y < -0.5f);
        }
    }
}
