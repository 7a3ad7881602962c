/*
 * Wraps each scramble and jump coroutine of the base mobility mode so the NavMeshAgent is switched
 * off for the whole move and back on once the base coroutine finishes.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class MobilityMode_NavMesh : MobilityMode {

    public NavMeshAgent myNavMeshAgent;

    protected override IEnumerator Scramble(ScrambleWall wall) {
        Debug.Log("Scramble " + wall.GetHeight());
        // Disabling before running the base coroutine keeps the agent from driving the transform
        // while the move positions it; yield return waits for the base coroutine to end before
        // re-enabling.
        myNavMeshAgent.enabled = false;
        yield return base.Scramble(wall);
        Debug.Log("Done with Scramble " + wall.GetHeight());
        myNavMeshAgent.enabled = true;
    }

    protected override IEnumerator Jump(float jumpPower) {
        myNavMeshAgent.enabled = false;
        yield return base.Jump(jumpPower);
        myNavMeshAgent.enabled = true;
    }

    protected override IEnumerator Jump(JumpSpot js) {
        myNavMeshAgent.enabled = false;
        yield return base.Jump(js);
        myNavMeshAgent.enabled = true;
    }

    protected override IEnumerator FreeJump(float jumpPower) {
        myNavMeshAgent.enabled = false;
        yield return base.FreeJump(jumpPower);
        myNavMeshAgent.enabled = true;
    }

}
