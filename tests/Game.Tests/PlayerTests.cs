using System;
using System.Collections.Generic;
using System.IO;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests : GameTest
    {
        // The player's log: a job that throws inside the frame loop shows here.
        readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Each test gets a fresh instance and so its own log, which the "Exception: " checks read.
        /// Console.SetOut is process-wide, so everything printed during the test lands in this
        /// writer.
        /// </summary>
        public PlayerTests() { Console.SetOut(log); }

        // J18: holding W walks the scout away from the camera, Shift makes it scurry, letting go stops it; space jumps and it
        // lands again; the animator follows (Forward, Scurry, IsGrounded).
        [Fact]
        public void ScoutWalksWhileInputIsHeldStopsAndJumps()
        {
            var scout = LevelScout();
            var animator = scout.GetComponent<Animator>();
            Assert.True(scout.isGrounded);

            // S moves the scout toward negative z; at least 1 m in the first second is required.
            InputFeed.PressControl("<Keyboard>/s");
            EngineLoop.RunSeconds(1f);
            Assert.True(scout.transform.position.z < -1f, "z " + scout.transform.position.z);
            Assert.Equal(PlayerMovement.MovementMode.Normal, ((PlayerMovement)scout).currentMovementMode);
            Assert.True(animator.GetFloat("Forward") > 0.5f);
            // S is still held, since scurrying is checked while moving.
            InputFeed.PressControl("<Keyboard>/leftShift");
            EngineLoop.RunSeconds(1f);
            Assert.Equal(PlayerMovement.MovementMode.Scurry, ((PlayerMovement)scout).currentMovementMode);
            Assert.True(scout.forwardSpeed > scout.walkSpeed);
            Assert.True(animator.GetBool("Scurry"));
            InputFeed.ReleaseControl("<Keyboard>/leftShift");

            InputFeed.ReleaseControl("<Keyboard>/s");
            // The first second lets the scout come to a stop; z must then not change, to two
            // decimals, over the next half second.
            EngineLoop.RunSeconds(1f);
            float z = scout.transform.position.z;
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(z, scout.transform.position.z, 2);

            InputFeed.PressControl("<Keyboard>/space");
            // Space is held for ten frames, and height is checked right after, while the scout is
            // still in the air.
            EngineLoop.RunFrames(10);
            InputFeed.ReleaseControl("<Keyboard>/space");
            Assert.True(scout.transform.position.y > 0.2f, "y " + scout.transform.position.y);
            Assert.False(scout.isGrounded);
            Assert.False(animator.GetBool("IsGrounded"));
            EngineLoop.RunSeconds(2f);
            Assert.True(scout.isGrounded);
            Assert.True(animator.GetBool("IsGrounded"));
            Assert.Equal(0f, scout.transform.position.y, 1);
        }

        // J18: a wall in the scout's way stops it where it touches the wall, still standing on the ground (it sank through the
        // ground and fell for ever before).
        [Fact]
        public void ScoutWalkingIntoAWallStopsAtItOnTheGround()
        {
            var scout = LevelScout();
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            // A BoxCollider defaults to a 1 m cube, so the wall's near face is at x 1.5 and the
            // scout must stop short of it, between 1.2 and 1.5.
            wall.transform.position = new Vector3(2f, 0.5f, 0f);

            InputFeed.PressControl("<Keyboard>/d");
            EngineLoop.RunSeconds(2f);
            var position = scout.transform.position;
            Assert.InRange(position.x, 1.2f, 1.5f);
            Assert.Equal(0f, position.y, 1);
            Assert.True(scout.isGrounded);
        }

        // J18, tuning: a ChangeCharacterValue field shows the level scout's scurry speed, and a value typed into it is the
        // speed at which the scout scurries (backwards, away from the level's triggers).
        [Fact]
        public void TuningFieldSetsTheSpeedTheScoutScurriesAt()
        {
            var scout = LevelScout();
            var tuning = new GameObject("Scurry Speed").AddComponent<ChangeCharacterValue>();
            tuning.myType = ChangeCharacterValue.characterValueType.ScurrySpeed;
            tuning.pc = scout;
            tuning.myIF = tuning.gameObject.AddComponent<InputField>();
            // The listener is wired here so that setting the text below passes the value to the
            // scout.
            tuning.myIF.onValueChanged.AddListener(text => tuning.CharacterValueChanged());
            // One frame lets the field show the scout's current scurry speed, 5.75 for the level
            // scout.
            EngineLoop.RunFrames(1);
            Assert.Equal("5.75", tuning.myIF.text);

            tuning.myIF.text = "8";
            InputFeed.PressControl("<Keyboard>/s");
            InputFeed.PressControl("<Keyboard>/leftShift");
            EngineLoop.RunSeconds(1.5f);
            InputFeed.Reset();
            // After 1.5 s of scurrying the speed must match the typed 8 to one decimal.
            Assert.Equal(8f, scout.forwardSpeed, 1);
        }

        static T Trigger<T>(string name, Vector3 position) where T : Component
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1f, 2f, 1f);
            return go.AddComponent<T>();
        }

        static MobilitySpotStageInfo Stage(Component spot, MobilitySpotStageInfo.MobilitySpotStageType type)
        {
            var stage = spot.gameObject.AddComponent<MobilitySpotStageInfo>();
            stage.myType = type;
            stage.referenceTransform = spot.transform;
            stage.requiresPosition = true;
            stage.lerpTime = 0.2f;
            return stage;
        }

        static void Tap(string control)
        {
            InputFeed.PressControl(control);
            EngineLoop.RunFrames(1);
            InputFeed.ReleaseControl(control);
            EngineLoop.RunFrames(1);
        }

        // J19: walking into a hiding spot's trigger puts it in range; the mobility action hides the scout there with its movement
        // locked (the spot's activatables fire), and a second press brings it out.
        [Fact]
        public void MobilityActionUsesTheSpotInRange()
        {
            var scout = LevelScout();
            var hide = Trigger<MobilitySpot_HidingSpot>("Barrel", new Vector3(0f, 1f, 2f));
            // Two stages are needed: after the first use currentStage is 1 (hidden), and the
            // second use takes it back to 0.
            hide.stageInfo_Normal.Add(Stage(hide, MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot));
            hide.stageInfo_Normal.Add(Stage(hide, MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot));
            var lid = new GameObject("Lid");
            var closeLid = hide.gameObject.AddComponent<SetObjectActiveStatus>();
            closeLid.myGameObjects.Add(lid);
            hide.activateOnUse = new List<Activatable> { closeLid };
            // The trigger spans z 1.5 to 2.5, so 1.8 is inside it. The five frames let the trigger
            // entry add the spot to nearbyMobilitySpots.
            scout.transform.position = new Vector3(0f, 0f, 1.8f);
            EngineLoop.RunFrames(5);
            Assert.Contains(hide, scout.nearbyMobilitySpots);

            Tap("<Keyboard>/space");
            EngineLoop.RunSeconds(1f);
            Assert.Equal(1, hide.currentStage);
            // A new GameObject starts active, so the lid going inactive shows the spot's
            // activatable fired.
            Assert.False(lid.activeSelf);
            Assert.False(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Assert.Equal(2f, scout.transform.position.z, 1);

            Tap("<Keyboard>/space");
            EngineLoop.RunSeconds(1f);
            Assert.Equal(0, hide.currentStage);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Assert.DoesNotContain("Exception: ", log.ToString());
        }

        // J19, squeeze tunnels: the mobility action at a tunnel's mouth takes the scout in behind a fade (as it fades back in, the HUD's
        // mobility icon puts up its second prompt, which threw while the icon had none, leaving the scout stuck inside); the action
        // again brings the scout out at the tunnel's other end.
        [Fact]
        public void ScoutGoesThroughASqueezeTunnelAndComesOutAtTheOtherEnd()
        {
            var scout = LevelScout();
            var near = Tunnel("Tunnel Near End", new Vector3(5f, 1f, 0f));
            var far = Tunnel("Tunnel Far End", new Vector3(5f, 1f, 6f));
            near.otherSide = far;
            far.otherSide = near;
            // Stage 1 of the near end is the pass through, moved without animation straight to the
            // far end's transform.
            var through = near.stageInfo_Normal[1];
            through.useNonAnimationMobility = true;
            through.lerpPoints = new List<Transform> { far.transform };
            // This is inside the near end's trigger, which spans z -0.5 to 0.5 at x 5.
            scout.transform.position = new Vector3(5f, 0f, -0.2f);
            EngineLoop.RunFrames(5);

            Tap("<Keyboard>/space");
            // Three seconds covers the fade out and back in, during which the HUD prompt is
            // raised.
            EngineLoop.RunSeconds(3f);
            Assert.True(near.inside);
            Assert.True(near.hidingCamera.gameObject.activeSelf);

            Tap("<Keyboard>/space");
            EngineLoop.RunSeconds(2f);
            Assert.False(near.inside);
            // The far end is at z 6, so being past 5 means the scout left at that end, not at the
            // one it entered.
            Assert.True(scout.transform.position.z > 5f, "z " + scout.transform.position.z);
            Assert.True(scout.isGrounded);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Assert.DoesNotContain("Exception: ", log.ToString());
        }

        static MobilitySpot_SqueezeTunnel Tunnel(string name, Vector3 position)
        {
            var tunnel = Trigger<MobilitySpot_SqueezeTunnel>(name, position);
            tunnel.stageInfo_Normal.Add(Stage(tunnel, MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel));
            tunnel.stageInfo_Normal.Add(Stage(tunnel, MobilitySpotStageInfo.MobilitySpotStageType.SqueezeTunnel));
            tunnel.hidingCamera = Child("Hiding Camera", tunnel.transform).AddComponent<CinemachineVirtualCamera>();
            tunnel.transitionCamera = Child("Transition Camera", tunnel.transform).AddComponent<CinemachineVirtualCamera>();
            // Both cameras start off; the hiding camera being on while inside is what the test
            // checks.
            tunnel.hidingCamera.gameObject.SetActive(false);
            tunnel.transitionCamera.gameObject.SetActive(false);
            return tunnel;
        }

        // J19, hiding tables: the way out from under a table is the side nearest the camera's heading; with the camera at 350
        // degrees that is the side at 0 (10 degrees off), not the one at 270 (80 degrees off).
        [Fact]
        public void ScoutLeavesAHidingTableOnTheSideTheCameraFaces()
        {
            var scout = LevelScout();
            var exit = Trigger<MobilitySpot_HidingTableExit>("Table Exit", new Vector3(6f, 1f, 0f));
            // One exit stage per side, each placed 1.5 m out from the table's centre along its own
            // forward: side 0 lands at (6, 0, 1.5) and side 90 at (7.5, 0, 0), so the asserted x 6
            // and z 1.5 pick out side 0.
            foreach (var side in new[] { 0f, 90f, 180f, 270f })
            {
                var stage = Stage(exit, MobilitySpotStageInfo.MobilitySpotStageType.ExitHidingTable);
                stage.referenceTransform = Child("Side " + side, exit.transform).transform;
                stage.referenceTransform.rotation = Quaternion.Euler(0f, side, 0f);
                stage.referenceTransform.position = new Vector3(6f, 0f, 0f) + stage.referenceTransform.forward * 1.5f;
                exit.stageInfo_Normal.Add(stage);
            }
            Camera.main.transform.rotation = Quaternion.Euler(0f, 350f, 0f);
            scout.transform.position = new Vector3(6f, 0f, 0f);
            EngineLoop.RunFrames(5);

            Tap("<Keyboard>/space");
            EngineLoop.RunSeconds(1f);
            // The camera keeps its 350 degree yaw; the exit side follows the camera, not the
            // reverse.
            Assert.Equal(350f, Camera.main.transform.eulerAngles.y, 1);
            Assert.Equal(6f, scout.transform.position.x, 1);
            Assert.Equal(1.5f, scout.transform.position.z, 1);
            Assert.DoesNotContain("Exception: ", log.ToString());
        }

        // J18/J19 rules: a spot that is not ready for use is passed over, so the key jumps instead; no second jump in the air;
        // a use-on-trigger spot is used as soon as the scout walks into it, with no key.
        [Fact]
        public void SpotsNotReadyArePassedOverAndTriggerSpotsNeedNoKey()
        {
            var scout = LevelScout();
            // The crate's trigger spans z -0.1 to 0.9, so the scout at the origin is already in
            // range.
            var crate = Trigger<MobilitySpot>("Crate", new Vector3(0f, 1f, 0.4f));
            crate.stageInfo_Normal.Add(Stage(crate, MobilitySpotStageInfo.MobilitySpotStageType.Vault));
            crate.readyForUse = false;
            EngineLoop.RunFrames(5);
            Assert.Contains(crate, scout.nearbyMobilitySpots);

            Tap("<Keyboard>/space");
            EngineLoop.RunFrames(5);
            Assert.False(scout.usingMobilitySpot);
            Assert.True(scout.isJumping);
            // Vertical speed is read mid-jump. A second tap that jumped again would raise it, so
            // it must only have fallen.
            float vy = scout.myRB.velocity.y;
            Tap("<Keyboard>/space");
            Assert.True(scout.myRB.velocity.y < vy);
            EngineLoop.RunSeconds(2f);
            Assert.True(scout.isGrounded);

            // The hole is 3 m ahead with useOnTrigger set. The 1.5 s walk reaches it and the 0.5 s
            // after lets the hide settle at z 3.
            var hole = Trigger<MobilitySpot_HidingSpot>("Hole", new Vector3(0f, 1f, 3f));
            hole.stageInfo_Normal.Add(Stage(hole, MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot));
            hole.stageInfo_Normal.Add(Stage(hole, MobilitySpotStageInfo.MobilitySpotStageType.HidingSpot));
            hole.useOnTrigger = true;
            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(1.5f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(1, hole.currentStage);
            Assert.Equal(3f, scout.transform.position.z, 1);
        }

        // J19, ledges: jumping up into a hangable ledge hangs the scout on it (held by the parent constraint, gravity off) and
        // puts its wayglass away (J22); the drop key lets go and the scout falls back to the ground.
        [Fact]
        public void ScoutHangsOnALedgeAndDropsOff()
        {
            var scout = LevelScout();
            var ledge = Trigger<HangArea>("Ledge", new Vector3(0f, 1.2f, 0.4f));
            ledge.tag = "Hangable";
            // The bar is 4 m wide, 0.4 m tall and 0.4 m deep, centred 1.2 m up just ahead of the
            // scout, so a jump from the origin reaches it.
            ledge.GetComponent<BoxCollider>().size = new Vector3(4f, 0.4f, 0.4f);
            ledge.hangPath = Child("Hang Path", ledge.transform).AddComponent<CinemachinePath>();
            ledge.hangPath.m_Waypoints = new[]
            {
                new CinemachinePath.Waypoint { position = new Vector3(-2f, 0f, 0f), tangent = Vector3.right },
                new CinemachinePath.Waypoint { position = new Vector3(2f, 0f, 0f), tangent = Vector3.right },
            };
            ledge.myCart = new GameObject("Cart").AddComponent<CinemachineDollyCart>();
            ledge.myCart.m_Path = ledge.hangPath;
            var wayglass = scout.GetComponent<Wayglass>();
            // The two frames start the wayglass before it is switched on, so the hang has
            // something to put away.
            EngineLoop.RunFrames(2);
            wayglass.SwitchMode(true, false);

            InputFeed.PressControl("<Keyboard>/space");
            EngineLoop.RunSeconds(1f);
            InputFeed.ReleaseControl("<Keyboard>/space");
            Assert.True(scout.onLedge);
            Assert.False(wayglass.wayglassActive);
            Assert.False(scout.myRB.useGravity);
            // A height unchanged to two decimals over a second shows the scout is held, not
            // falling.
            float y = scout.transform.position.y;
            EngineLoop.RunSeconds(1f);
            Assert.Equal(y, scout.transform.position.y, 2);

            // C drops from the ledge; two seconds covers the fall back to the ground.
            Tap("<Keyboard>/c");
            EngineLoop.RunSeconds(2f);
            Assert.False(scout.onLedge);
            Assert.True(scout.isGrounded);
        }

        // J19, ladders: the mobility action at a ladder's foot mounts it; the mount animation's end hands the move input to the
        // rungs, W climbs rung by rung (the scout's climb clip's events) and past the top rung the scout dismounts.
        [Fact]
        public void ScoutMountsClimbsAndLeavesALadder()
        {
            var scout = LevelScout();
            var foot = LadderFoot();
            EngineLoop.RunFrames(5);

            Tap("<Keyboard>/space");
            // The mount starts within the tap's two frames. Movement stays locked until the mount
            // clip ends, about 0.5 s later.
            Assert.True(scout.onLadder);
            Assert.False(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            EngineLoop.RunSeconds(0.5f);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));

            InputFeed.PressControl("<Keyboard>/w");
            // 0.9 s of W reaches rung index 2, and two more seconds carries the scout past the top
            // rung at y 2.0.
            EngineLoop.RunSeconds(0.9f);
            Assert.Equal(2, scout.currentLadderRungIndex);
            Assert.InRange(scout.transform.position.y, 0.45f, 1.05f);
            EngineLoop.RunSeconds(2f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            Assert.False(scout.onLadder);
        }

        // J19, ladders: a ladder's foot may hand readiness to a spot of another kind (a vault at its top): the mobility action
        // still mounts the ladder and toggles that spot (its cast to a climb spot threw before, and the ladder was not mounted).
        [Fact]
        public void LadderFootTogglesASpotOfAnotherKindAndMounts()
        {
            var scout = LevelScout();
            // The ladder's top spot starts not ready; only the foot's toggle makes it ready.
            var top = Trigger<MobilitySpot>("Ladder Top", new Vector3(0f, 4f, 0.8f));
            top.stageInfo_Normal.Add(Stage(top, MobilitySpotStageInfo.MobilitySpotStageType.Vault));
            top.readyForUse = false;
            var foot = LadderFoot();
            // The spot handed readiness here is a plain MobilitySpot, not a climb spot.
            foot.toggleReadyForUseSpots = new List<MobilitySpot> { top };
            EngineLoop.RunFrames(5);

            Tap("<Keyboard>/space");
            Assert.True(scout.onLadder);
            Assert.True(top.readyForUse);
            Assert.DoesNotContain("Exception: ", log.ToString());
        }

        // A five-rung ladder and the climb spot at its foot that mounts it.
        static MobilitySpot_Climb LadderFoot()
        {
            var ladder = new GameObject("Ladder").AddComponent<Ladder>();
            ladder.rungs = new List<Transform>();
            for (int i = 0; i < 5; i++)
            {
                var rung = Child("Rung " + i, ladder.transform).transform;
                // Rungs stand 0.5 m apart, at y 0, 0.5, 1.0, 1.5 and 2.0. Rung index 2 is at y
                // 1.0, which bounds the height range checked after 0.9 s of climbing.
                rung.position = new Vector3(0f, 0.5f * i, 0.6f);
                ladder.rungs.Add(rung);
            }
            // The foot's trigger spans z -0.1 to 0.9 and y 0 to 2, so the scout at the origin is
            // inside it without moving.
            var foot = Trigger<MobilitySpot_Climb>("Ladder Foot", new Vector3(0f, 1f, 0.4f));
            foot.stageInfo_Normal.Add(Stage(foot, MobilitySpotStageInfo.MobilitySpotStageType.Climb_Begin));
            // With no position requirement the mount starts where the scout stands, so the tap
            // alone sets onLadder.
            foot.stageInfo_Normal[0].requiresPosition = false;
            foot.ladderMountingPoint = true;
            foot.bottomOfLadder = true;
            foot.myLadder = ladder;
            return foot;
        }

        // A raised floor whose edge (top middle at edge) is a hangable ledge, the path of its HangArea along that edge and its cart.
        public static HangArea Ledge(Vector3 edge)
        {
            // The box is edge.y tall and 2 m deep, centred half its height down and 1 m back, so
            // its top face is at edge.y and its front face at edge.z. For edge (-8, 1, 6) it spans
            // y 0 to 1 and z 4 to 6.
            var ledge = new GameObject("Ledge").AddComponent<BoxCollider>();
            ledge.tag = "Hangable";
            ledge.size = new Vector3(4f, edge.y, 2f);
            ledge.transform.position = edge + new Vector3(0f, -edge.y / 2f, -1f);
            var area = ledge.gameObject.AddComponent<HangArea>();
            area.hangPath = new GameObject("Hang Path").AddComponent<CinemachinePath>();
            area.hangPath.transform.position = edge;
            // Waypoints are local to the path, which is placed at the edge, so the hang path runs
            // 4 m along the edge from +2 to -2 in x.
            area.hangPath.m_Waypoints = new[]
            {
                new CinemachinePath.Waypoint { position = new Vector3(2f, 0f, 0f), tangent = -Vector3.right },
                new CinemachinePath.Waypoint { position = new Vector3(-2f, 0f, 0f), tangent = -Vector3.right },
            };
            area.myCart = new GameObject("Cart").AddComponent<CinemachineDollyCart>();
            area.myCart.m_Path = area.hangPath;
            return area;
        }

        // J19, walls and ledges: Jump facing a wall scrambles the scout up it until she slides back to the ground; at a ledge's
        // edge the descend key climbs her down to hang from it, facing the wall (the climb-down clip's end takes hold), and the
        // climb key, with room above, climbs her back up onto it (the climb-up clip's events) with her controls back.
        [Fact]
        public void ScoutScramblesUpAWallAndClimbsDownToALedgeAndBackUp()
        {
            var scout = LevelScout();
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            // The wall's near face is at z 0.5 and it stands 2 m tall from the ground, just in
            // front of the scout at the origin.
            wall.transform.position = new Vector3(0f, 1f, 0.75f);
            wall.size = new Vector3(2f, 2f, 0.5f);
            EngineLoop.RunFrames(2);
            Tap("<Keyboard>/space");
            EngineLoop.RunSeconds(0.5f);
            Assert.True(scout.isScrambling);
            Assert.True(scout.transform.position.y > 0.6f, "y " + scout.transform.position.y);
            EngineLoop.RunSeconds(1.5f);
            Assert.False(scout.isScrambling);
            Assert.True(scout.isGrounded && scout.myRB.useGravity);

            Ledge(new Vector3(-8f, 1f, 6f));
            // This puts the scout on top of the block (y 1), 0.2 m back from the edge at z 6.
            scout.transform.position = new Vector3(-8f, 1f, 5.8f);
            EngineLoop.RunSeconds(0.5f);
            Tap("<Keyboard>/c");
            EngineLoop.RunSeconds(1f);
            Assert.True(scout.onLedge && scout.myRB.isKinematic);
            Assert.Equal(6f, scout.transform.position.z, 2);
            // The block's front face looks toward +z, so hanging from it facing the wall means a
            // yaw of 180.
            Assert.Equal(180f, scout.transform.eulerAngles.y, 0);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility));

            Tap("<Keyboard>/space");
            EngineLoop.RunSeconds(1f);
            Assert.False(scout.onLedge || scout.climbingUpLedge);
            Assert.True(scout.isGrounded);
            Assert.Equal(1f, scout.transform.position.y, 2);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Assert.DoesNotContain("Exception: ", log.ToString());
        }

        // J19, ziplines: the mobility action at a zipline's start mounts it (the mount clip's event takes hold of the grip on the
        // line's cart), the cart carries the scout down the line, and at its end she dismounts onto the landing spot (the dismount
        // clip's event) with her controls back.
        [Fact]
        public void ScoutRidesAZiplineToItsEnd()
        {
            var scout = LevelScout();
            var line = new GameObject("Zip Line").AddComponent<CinemachinePath>();
            // The line drops from 1.4 m to 1 m over 8 m of z.
            line.m_Waypoints = new[]
            {
                new CinemachinePath.Waypoint { position = new Vector3(-8f, 1.4f, 0.5f), tangent = Vector3.forward },
                new CinemachinePath.Waypoint { position = new Vector3(-8f, 1f, 8.5f), tangent = Vector3.forward },
            };
            var zipline = Trigger<MobilitySpot_Zipline>("Zipline", new Vector3(-8f, 1f, 0.5f));
            zipline.myCart = new GameObject("Zip Cart").AddComponent<CinemachineDollyCart>();
            zipline.myCart.m_Path = line;
            // At an acceleration of 8 the cart reaches its speed of 4 after 0.5 s.
            zipline.speed = 4f;
            zipline.acceleration = 8f;
            var stage = zipline.gameObject.AddComponent<MobilitySpotStageInfo>();
            stage.myType = MobilitySpotStageInfo.MobilitySpotStageType.Zipline;
            // The grip is a child of the cart, so the reference point travels with it down the
            // line.
            stage.referenceTransform = Child("Grip", zipline.myCart.transform).transform;
            var end = new GameObject("Line End").transform;
            end.position = new Vector3(-8f, 1.05f, 7.5f);
            var landing = new GameObject("Landing").transform;
            landing.position = new Vector3(-8f, 0f, 8f);
            // The lerp points run in order: first the line's end, then the landing 0.5 m further
            // along z on the ground.
            stage.lerpPoints = new List<Transform> { end, landing };
            zipline.stageInfo_Normal.Add(stage);
            scout.transform.position = new Vector3(-8f, 0f, 0f);
            EngineLoop.RunFrames(5);

            Tap("<Keyboard>/space");
            EngineLoop.RunSeconds(2f);
            Assert.True(scout.onZipline);
            Assert.InRange(scout.transform.position.z, 2f, 6f);
            Assert.False(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            EngineLoop.RunSeconds(3f);
            Assert.False(scout.onZipline);
            // The dismount must end within 5 cm of the landing point.
            Assert.InRange(Vector3.Distance(scout.transform.position, landing.position), 0f, 0.05f);
            Assert.True(scout.isGrounded);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Assert.DoesNotContain("Exception: ", log.ToString());
        }

        // J20: a SetPlayerControlPath activatable holds the scout on the path: diagonal input only moves it along the path;
        // unsetting the path frees it again.
        [Fact]
        public void ControlPathHoldsTheScoutOnItsPath()
        {
            var scout = LevelScout();
            var path = new GameObject("Path").AddComponent<CinemachinePath>();
            path.m_Waypoints = new[]
            {
                new CinemachinePath.Waypoint { position = new Vector3(-20f, 0f, 1f), tangent = Vector3.right },
                new CinemachinePath.Waypoint { position = new Vector3(20f, 0f, 1f), tangent = Vector3.right },
            };
            var setPath = new GameObject("Set Path").AddComponent<SetPlayerControlPath>();
            setPath.controlPath = path;
            // The path is this manager's only entry, so the index asserted below is 0.
            new GameObject("Paths").AddComponent<PlayerMovementControlPathManager>().With("controlPathsInLevel", new List<CinemachinePath> { path });
            // One frame lets the new components start before Activate is called.
            EngineLoop.RunFrames(1);
            setPath.Activate();
            InputFeed.PressControl("<Keyboard>/w");
            InputFeed.PressControl("<Keyboard>/d");
            EngineLoop.RunSeconds(1f);
            Assert.True(scout.transform.position.x > 0.5f, "x " + scout.transform.position.x);
            // With W and D held together, holding z at 1 shows only the along-path part of the
            // input moved the scout.
            Assert.Equal(1f, scout.transform.position.z, 1);
            Assert.Equal(0, scout.GetControlPathManagerIndex());

            // A second SetPlayerControlPath on the same object, with unsetPath set, frees the
            // scout. Afterwards W alone carries it off the path past z 1.5.
            var unset = setPath.gameObject.AddComponent<SetPlayerControlPath>();
            unset.controlPath = path;
            unset.unsetPath = true;
            EngineLoop.RunFrames(1);
            unset.Activate();
            EngineLoop.RunSeconds(1f);
            Assert.True(scout.transform.position.z > 1.5f, "z " + scout.transform.position.z);
            InputFeed.ReleaseControl("<Keyboard>/w");
            InputFeed.ReleaseControl("<Keyboard>/d");
        }

        static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            // With worldPositionStays false the child keeps an identity local transform, so it
            // starts exactly at the parent's position. The hiding camera, grip and stand points
            // rely on that.
            go.transform.SetParent(parent, false);
            return go;
        }

        // J21: holding the Slingshot action takes the slingshot out and the main camera takes the scout's aim view, locked on the
        // target ahead; look input turns the view onto a target well to the side, which the reticle then locks; holding Fire draws,
        // releasing it fires a shot that strikes that target and fires its activator; letting go of the slingshot puts it away and
        // leaves the scout facing the way it aimed.
        [Fact]
        public void SlingshotAimsFiresAndHitsTheTarget()
        {
            var scout = LevelScout();
            var sling = scout.GetComponent<Slingshot>();
            Transform Target(string name, Vector3 position, out GameObject flag)
            {
                var target = new GameObject(name);
                target.transform.position = position;
                target.AddComponent<BoxCollider>();
                target.AddComponent<SlingshotTarget>();
                var hit = target.AddComponent<ProjectileCollisionActivator>();
                flag = new GameObject(name + " Flag");
                var raiseFlag = target.AddComponent<SetObjectActiveStatus>();
                raiseFlag.myGameObjects.Add(flag);
                hit.myActivatables.Add(raiseFlag);
                return target.transform;
            }
            var ahead = Target("Target Ahead", new Vector3(0f, 0.5f, 10f), out var aheadFlag);
            // This target sits at a bearing of atan2(10, 8), about 51 degrees, from the scout at
            // the origin, which is why the aim yaw below must land between 35 and 65.
            var side = Target("Target Aside", new Vector3(10f, 0.5f, 8f), out var sideFlag);

            InputFeed.Press("Slingshot");
            EngineLoop.RunSeconds(1f);
            Assert.True(sling.slingshotActive && scout.inSlingshot && sling.bronzeSlingshot.activeSelf);
            Assert.Equal(sling.myVirtualCameraGameObject.transform.position, Camera.main.transform.position);
            Assert.Same(ahead, SlingshotManager.instance.myTargetAlignment.myTargetTransform);

            InputFeed.SetValue("LookHorizontal", 0.1f);
            EngineLoop.RunFrames(50);
            InputFeed.SetValue("LookHorizontal", 0f);
            EngineLoop.RunFrames(5);
            Assert.Same(side, SlingshotManager.instance.myTargetAlignment.myTargetTransform);
            float aimYaw = Camera.main.transform.eulerAngles.y;
            Assert.InRange(aimYaw, 35f, 65f);

            InputFeed.Press("FireSlingshot");
            EngineLoop.RunSeconds(1f);
            // After a full second of drawing, the sling is in Aiming. Releasing then fires.
            Assert.Equal(Slingshot.SlingshotState.Aiming, sling.State);
            InputFeed.Release("FireSlingshot");
            EngineLoop.RunSeconds(2f);
            // Target objects start active and a hit toggles the flag, so the side target's flag
            // going off marks the hit and the untouched flag ahead stays on.
            Assert.False(sideFlag.activeSelf);
            Assert.True(aheadFlag.activeSelf);
            InputFeed.Release("Slingshot");
            EngineLoop.RunFrames(2);
            Assert.False(sling.slingshotActive || scout.inSlingshot);
            // The scout's yaw must be within a degree of the camera's aim yaw when the slingshot
            // is put away.
            Assert.InRange(scout.transform.eulerAngles.y, aimYaw - 1f, aimYaw + 1f);
        }

        // J21 rules: releasing Fire before the draw reaches the aim cancels the pull; aiming with no target in view and
        // releasing shoots nothing; either way the slingshot comes back ready.
        [Fact]
        public void SlingshotCancelsEarlyReleaseAndNeverShootsWithoutATarget()
        {
            var sling = LevelScout().GetComponent<Slingshot>();
            InputFeed.Press("Slingshot");
            EngineLoop.RunSeconds(0.5f);
            // Nothing stands in front of the scout here, so nothing is locked.
            Assert.Null(SlingshotManager.instance.myTargetAlignment.myTargetTransform);

            InputFeed.Press("FireSlingshot");
            // Three frames into the draw it is still pulling back, so releasing now cancels.
            EngineLoop.RunFrames(3);
            Assert.Equal(Slingshot.SlingshotState.PullingBack, sling.State);
            InputFeed.Release("FireSlingshot");
            EngineLoop.RunFrames(1);
            Assert.Equal(Slingshot.SlingshotState.CancelingPull, sling.State);
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(Slingshot.SlingshotState.ReadyToFire, sling.State);

            InputFeed.Press("FireSlingshot");
            EngineLoop.RunSeconds(1f);
            Assert.Equal(Slingshot.SlingshotState.Aiming, sling.State);
            InputFeed.Release("FireSlingshot");
            EngineLoop.RunSeconds(0.5f);
            // No ThrownObject exists anywhere, so the release without a target shot nothing.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<ThrownObject>());
            Assert.Equal(Slingshot.SlingshotState.ReadyToFire, sling.State);
        }

        // J21: a low shot at the following refugee (a SlingshotTarget), sent to wait so that she stands 3 m straight ahead, leaves
        // ahead of the scout, clear of her own nose, and stuns the refugee; the scout lives.
        [Fact]
        public void SlingshotNoteLeavesAheadOfTheScoutAndStunsALowRefugee()
        {
            LevelScout();
            // The level must hold an object named exactly this, or Find returns null.
            var liam = GameObject.Find("Liam Refugee");
            liam.AddComponent<SlingshotTarget>();
            PlayerAIGroupManager.instance.CreateAiTargetsForGroup(new Vector3(-0.3f, 0f, 4f), 1f, AITargetManager.AITargetType.WaitAt);
            // Five seconds lets the refugee walk to the wait point about 4 m ahead.
            EngineLoop.RunSeconds(5f);
            InputFeed.Press("Slingshot");
            EngineLoop.RunSeconds(1f);
            Assert.Same(liam.transform, SlingshotManager.instance.myTargetAlignment.myTargetTransform);
            InputFeed.Press("FireSlingshot");
            EngineLoop.RunSeconds(1f);
            InputFeed.Release("FireSlingshot");
            EngineLoop.RunSeconds(1f);
            Assert.Contains("I GOT HIT BY A ROCK!", log.ToString());
            Assert.True(liam.GetComponent<Animator>().GetBool("Stunned"));
            Assert.DoesNotContain("ThrownObject hit the Player!", log.ToString());
        }

        // J22: in a wayglass area the interact key raises the wayglass view (the overlay shows behind a fade, walking is locked) and
        // the level's main camera takes it; the view settles on the target ahead, look input turns it onto a second target and a
        // second press observes that one, firing its activatables; Escape leaves the view.
        [Fact]
        public void WayglassAreaViewsAndObservesItsTarget()
        {
            LevelScout();
            // The area's trigger spans z -0.1 to 0.9 and covers the scout at the origin.
            var area = Trigger<WayglassArea>("Lookout", new Vector3(0f, 1f, 0.4f));
            area.wayglassVirtualCamera = Child("Wayglass Cam", area.transform).AddComponent<CinemachineVirtualCamera>();
            area.wayglassVirtualCamera.gameObject.AddComponent<CinemachinePOV>();
            area.wayglassVirtualCamera.gameObject.AddComponent<CInputToCMachinePOVInput>();
            GameObject Target(string name, Vector3 position)
            {
                var target = new GameObject(name).AddComponent<WayglassTarget>();
                target.transform.position = position;
                var seen = new GameObject(name + " Seen");
                var showSeen = target.gameObject.AddComponent<SetObjectActiveStatus>();
                showSeen.myGameObjects.Add(seen);
                target.myActivatables = new List<Activatable> { showSeen };
                area.myWayglassTargetInfo.Add(new WayglassArea.WayglassTargetInfo { myTarget = target });
                return seen;
            }
            var towerSeen = Target("Far Tower", new Vector3(0f, 3f, 30f));
            // The mill's bearing from the origin is atan2(20, 20.4), about 44 degrees, while the
            // tower is straight ahead at 0.
            var millSeen = Target("Mill", new Vector3(20f, 3f, 20.4f));
            EngineLoop.RunFrames(5);
            var manager = SpyglassManager.instance;

            Tap("<Keyboard>/e");
            EngineLoop.RunSeconds(1f);
            Assert.True(area.wayglassVirtualCamera.gameObject.activeSelf);
            Assert.True(manager.activeState);
            Assert.False(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            // The wayglass camera is a child at zero local offset, so the main camera taking it
            // sits at the area's position.
            Assert.Equal(area.transform.position, Camera.main.transform.position);

            InputFeed.SetValue("LookHorizontal", 0.2f);
            EngineLoop.RunFrames(25);
            InputFeed.SetValue("LookHorizontal", 0f);
            EngineLoop.RunSeconds(1f);
            Tap("<Keyboard>/e");
            EngineLoop.RunSeconds(0.5f);
            // Each seen object starts active and observing toggles it, so the mill's object going
            // off marks the mill as the one observed, while the tower's stays on.
            Assert.False(millSeen.activeSelf);
            Assert.True(towerSeen.activeSelf);

            Tap("<Keyboard>/escape");
            EngineLoop.RunSeconds(1f);
            Assert.False(area.wayglassVirtualCamera.gameObject.activeSelf);
            Assert.False(manager.activeState);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
        }

        // J23: out of an interactable's trigger the interact key does nothing; inside it, the key steps the scout to the
        // interactable's reference point and fires its activatables, and a second press uses it again.
        [Fact]
        public void InteractKeyUsesTheInteractableAheadAgainAndAgain()
        {
            var scout = LevelScout();
            // The trigger spans z 1.5 to 2.5 and the scout starts at the origin, out of range. The
            // door starts active and must stay so after the first press.
            var lever = Trigger<ActivateActivatable>("Lever", new Vector3(0f, 1f, 2f));
            var door = new GameObject("Door");
            var openDoor = lever.gameObject.AddComponent<SetObjectActiveStatus>();
            openDoor.myGameObjects.Add(door);
            lever.myActivatables.Add(openDoor);
            lever.referenceTransform = Child("Stand Here", lever.transform).transform;
            // The lever is at (0, 1, 2), so this local offset puts the stand point at world (0, 0,
            // 1.6). That is the upper end of the z range asserted after the step.
            lever.referenceTransform.localPosition = new Vector3(0f, -1f, -0.4f);
            lever.requiresPosition = true;
            lever.lerpTime = 0.2f;
            EngineLoop.RunFrames(5);

            Tap("<Keyboard>/e");
            EngineLoop.RunSeconds(0.5f);
            Assert.True(door.activeSelf);

            // From 1.4 the scout is close enough that the next press steps it onto the stand
            // point.
            scout.transform.position = new Vector3(0f, 0f, 1.4f);
            EngineLoop.RunFrames(5);
            Tap("<Keyboard>/e");
            EngineLoop.RunSeconds(0.5f);
            Assert.False(door.activeSelf);
            Assert.InRange(scout.transform.position.z, 1.5f, 1.6f);
            Tap("<Keyboard>/e");
            EngineLoop.RunSeconds(0.5f);
            Assert.True(door.activeSelf);
        }

        // J23: a long-press interactable (a crank held down) ignores a short tap, and the next press held past the long-press
        // time still uses it.
        [Fact]
        public void ShortTapOnALongPressInteractableLeavesTheKeyWorking()
        {
            LevelScout();
            var crank = Trigger<ActivateActivatable>("Crank", new Vector3(0f, 1f, 0.5f));
            crank.myType = Interactable.InteractableType.LongPress;
            var gate = new GameObject("Gate");
            // The gate starts off, so the long press showing is the gate turning on.
            gate.SetActive(false);
            var openGate = crank.gameObject.AddComponent<SetObjectActiveStatus>();
            openGate.myGameObjects.Add(gate);
            crank.myActivatables.Add(openGate);
            EngineLoop.RunFrames(5);

            // A tap lasts two frames, far below a long press; the 1.5 s wait shows nothing fires
            // late either.
            Tap("<Keyboard>/e");
            EngineLoop.RunSeconds(1.5f);
            Assert.False(gate.activeSelf);

            InputFeed.PressControl("<Keyboard>/e");
            EngineLoop.RunSeconds(1.5f);
            InputFeed.ReleaseControl("<Keyboard>/e");
            EngineLoop.RunSeconds(0.5f);
            Assert.True(gate.activeSelf);
        }

        // J18/J23, the older character (a PlayerCharacter with its controller and NewDash, which no scene of the program holds;
        // placed here in the level beside the scouts): W turns it toward the camera's forward and feeds the animator's Forward;
        // the Dash key's NewDash carries it forward its dash distance with movement locked meanwhile.
        [Fact]
        public void OlderCharacterTurnsToTheCameraAndDashes()
        {
            LevelScout();
            var player = new GameObject("Older Character");
            player.transform.position = new Vector3(-6f, 0.05f, 0f);
            player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            player.AddComponent<Rigidbody>();
            // A default capsule is 2 m tall, so centring it 1 m up puts its bottom at the
            // character's feet.
            player.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
            var animator = player.AddComponent<Animator>();
            var character = player.AddComponent<PlayerCharacter>();
            player.AddComponent<PlayerCharacterController>();
            var dash = player.AddComponent<NewDash>();
            dash.keyName = "Dash";
            dash.dashDistance = 3f;
            dash.dashDuration = 0.5f;
            EngineLoop.RunFrames(5);

            InputFeed.PressControl("<Keyboard>/w");
            EngineLoop.RunSeconds(1f);
            InputFeed.ReleaseControl("<Keyboard>/w");
            Assert.True(character.m_IsGrounded);
            Assert.InRange(player.transform.eulerAngles.y, -1f, 1f);
            Assert.True(animator.GetFloat("Forward") > 0.5f);

            var start = player.transform.position;
            // Shift is the key bound to "Dash" here. Movement is locked as soon as the dash
            // starts.
            Tap("<Keyboard>/leftShift");
            Assert.False(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            EngineLoop.RunSeconds(1f);
            // Facing yaw 0, the dash carries the character 3 m along z, its dashDistance.
            Assert.Equal(3f, player.transform.position.z - start.z, 1);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
        }

        // J23: a dash into a wall scrambles the older character up it; the back key then jumps it off the wall, and it falls
        // back to the ground with its controls back (it floated on with gravity off and its movement locked before).
        [Fact]
        public void OlderCharacterDashesUpAWallJumpsOffAndLands()
        {
            LevelScout();
            var player = new GameObject("Older Character");
            player.transform.position = new Vector3(-6f, 0.05f, 0f);
            player.AddComponent<Rigidbody>();
            player.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
            player.AddComponent<Animator>();
            player.AddComponent<PlayerCharacter>();
            player.AddComponent<PlayerCharacterController>();
            var dash = player.AddComponent<NewDash>();
            dash.keyName = "Dash";
            dash.dashDistance = 3f;
            dash.dashDuration = 0.5f;
            dash.scrambleUpDistance = 1f;
            // A flat curve gives a wall height factor of 1 at every input.
            dash.wallHeightFactor = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            dash.maxAngleDeviation = 30f;
            dash.jumpPower = 3f;
            dash.jumpSpeed = 2f;
            dash.dismountHeightModifier = 1f;
            dash.dismountSpeedModifier = 1f;
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            // The wall's near face is at z 1.25, 3 m tall, inside the 3 m dash.
            wall.transform.position = new Vector3(-6f, 1.5f, 1.5f);
            wall.size = new Vector3(2f, 3f, 0.5f);
            EngineLoop.RunFrames(5);

            Tap("<Keyboard>/leftShift");
            // S is held straight after the dash, so the jump off the wall comes while scrambling.
            InputFeed.PressControl("<Keyboard>/s");
            EngineLoop.RunSeconds(0.3f);
            Assert.True(dash.jumping);
            EngineLoop.RunSeconds(2f);
            InputFeed.ReleaseControl("<Keyboard>/s");
            Assert.False(dash.dashing);
            Assert.True(Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement));
            Assert.Equal(0f, player.transform.position.y, 1);
        }

        // J23, lantern: the scout's lantern (out from the start) is stowed while it scurries and comes back when it walks again.
        [Fact]
        public void LanternIsStowedWhileScurryingAndReturns()
        {
            var lantern = LevelScout().GetComponent<ToggleLantern>();
            Assert.True(lantern.lantern.activeSelf);

            InputFeed.PressControl("<Keyboard>/w");
            InputFeed.PressControl("<Keyboard>/leftShift");
            EngineLoop.RunSeconds(0.5f);
            // Half a second of scurrying is enough for the lantern to be stowed.
            Assert.False(lantern.lantern.activeSelf);
            InputFeed.ReleaseControl("<Keyboard>/leftShift");
            InputFeed.ReleaseControl("<Keyboard>/w");
            EngineLoop.RunSeconds(0.5f);
            Assert.True(lantern.lantern.activeSelf);
        }

        // J23, torch: a character's TorchToggle lights its torch and the animator's Torch bool at the start; the animation's
        // events put the torch away (a clip that needs both paws) and light it again.
        [Fact]
        public void TorchFollowsItsAnimationEvents()
        {
            var controller = new RuntimeAnimatorController();
            controller.AddParameter("Torch", AnimatorControllerParameterType.Bool);
            controller.AddParameter("Climbing", AnimatorControllerParameterType.Bool);
            var walk = new AnimationClip("Torch Walk", 1f);
            walk.AddEvent(new AnimationEvent { time = 0.1f, functionName = "ActivateTorch" });
            var climb = new AnimationClip("Climb", 1f);
            climb.AddEvent(new AnimationEvent { time = 0.1f, functionName = "DeactivateTorch" });
            controller.AddState("Torch Walk", walk);
            controller.AddState("Climb", climb);
            // Climbing true moves to Climb, whose event at 0.1 s puts the torch away; false goes
            // back to Torch Walk, whose event lights it.
            controller.AddTransition("Torch Walk", "Climb", "Climbing", true);
            controller.AddTransition("Climb", "Torch Walk", "Climbing", false);
            var rat = new GameObject("Rat");
            var animator = rat.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            // torchIsActive is set and the torch is switched off before the first frame, so a lit
            // torch proves that start lit it.
            var torch = rat.AddComponent<TorchToggle>().With("torchIsActive", true);
            torch.myTorch = Child("Torch", rat.transform);
            torch.myTorch.SetActive(false);
            EngineLoop.RunFrames(2);
            Assert.True(torch.myTorch.activeSelf && animator.GetBool("Torch"));

            animator.SetBool("Climbing", true);
            EngineLoop.RunSeconds(0.5f);
            Assert.False(torch.myTorch.activeSelf);
            animator.SetBool("Climbing", false);
            EngineLoop.RunSeconds(0.5f);
            Assert.True(torch.myTorch.activeSelf);
        }
    }
}
