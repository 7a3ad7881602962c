/*
 * Ties a crate to one puzzle node and moves it along the grid of node links. A push picks the
 * neighbour direction that best matches the push away from the caller, walks that way until a link
 * is missing or blocked, and slides there in a coroutine. Node registration, leave and stay
 * activatables and neighbour refreshes happen around each move. canBePushed is refreshed by
 * UpdateInteractions after every change and gates interaction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A crate of the slide-crate puzzle: pushed by the player, it slides from node to node until the next node is blocked.
public class SlideCrate : Interactable
{
    [Header("Slide Crate")]
    public SlideCratePuzzleNode startNode;
    public Vector3 nodePositionOffset;
    public float slideSpeed = 2f;

    public bool isMoving
    {
        get;
        private set;
    }

    private SlideCratePuzzleNode currentNode;
    private bool canBePushed;
    private Coroutine slideCoroutine;

    protected override void Start()
    {
        base.Start();
        // Skips the start node if a node was already set before Start ran.
        if (currentNode == null && startNode != null)
        {
            SetCurrentNode(startNode);
        }
    }

    public SlideCratePuzzleNode GetCurrentNode()
    {
        return currentNode;
    }

    // Places the crate on a node at once
    public void SetCurrentNode(SlideCratePuzzleNode node)
    {
        // Stopping first keeps a running slide from moving the crate after it is placed.
        StopCrate();
        // Placing the crate on the node it already holds fires no leave activatables, though the
        // stay ones fire again.
        if (node != currentNode)
        {
            RemoveCurrentNode(true);
        }
        currentNode = node;
        if (currentNode != null)
        {
            currentNode.SetCrate(this);
            transform.position = currentNode.transform.position + nodePositionOffset;
            ActivateAll(currentNode.activateOnBoxStay);
            currentNode.UpdateCratesOnNeighborNodes();
        }
        UpdateInteractions();
    }

    // Takes the crate off its node, firing the node's leave activatables if asked
    public void RemoveCurrentNode(bool activateLeave)
    {
        if (currentNode == null)
        {
            return;
        }
        SlideCratePuzzleNode oldNode = currentNode;
        // The node is cleared first, so the closing UpdateInteractions finds no node and leaves
        // the crate unpushable.
        currentNode = null;
        oldNode.SetCrate(null);
        if (activateLeave)
        {
            ActivateAll(oldNode.activateOnBoxLeave);
        }
        oldNode.UpdateCratesOnNeighborNodes();
        UpdateInteractions();
    }

    public void StopCrate()
    {
        if (slideCoroutine != null)
        {
            StopCoroutine(slideCoroutine);
            slideCoroutine = null;
        }
        isMoving = false;
        UpdateInteractions();
    }

    // The crate can be pushed when it rests on a node with a free neighbour
    public void UpdateInteractions()
    {
        canBePushed = false;
        // A moving crate or one off the grid is never pushable; otherwise any unblocked neighbour
        // in the four directions is enough.
        if (!isMoving && currentNode != null)
        {
            for (int direction = 0; direction < 4; direction++)
            {
                SlideCratePuzzleNode neighbour = GetNeighbour(currentNode, direction);
                if (neighbour != null && !neighbour.isBlocked)
                {
                    canBePushed = true;
                }
            }
        }
    }

    public override bool CanBeInteractedWith()
    {
        return canBePushed && base.CanBeInteractedWith();
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        base.Interacted_Generic(callerObject, secondaryInteract);
        if (isMoving || currentNode == null)
        {
            return;
        }

        // Push away from the caller, along the grid direction closest to it
        Vector3 pushDirection = transform.position - callerObject.transform.position;
        int direction = -1;
        // Starting at 0 keeps only directions less than 90 degrees from the push: a caller due
        // south pushes north, where the north link scores 1, east and west score 0 and south
        // scores -1.
        float bestAlignment = 0f;
        for (int i = 0; i < 4; i++)
        {
            SlideCratePuzzleNode neighbour = GetNeighbour(currentNode, i);
            if (neighbour != null)
            {
                float alignment = Vector3.Dot(Vector3.ProjectOnPlane(neighbour.transform.position - currentNode.transform.position, Vector3.up).normalized, Vector3.ProjectOnPlane(pushDirection, Vector3.up).normalized);
                if (alignment > bestAlignment)
                {
                    bestAlignment = alignment;
                    direction = i;
                }
            }
        }
        // A caller standing right on the crate gives a zero push, so every score is 0 and no
        // direction is chosen.
        if (direction < 0)
        {
            return;
        }

        SlideCratePuzzleNode destination = currentNode;
        SlideCratePuzzleNode next = GetNeighbour(destination, direction);
        // Walks to the last free node in line; if the first node is blocked, the crate stays put.
        while (next != null && !next.isBlocked)
        {
            destination = next;
            next = GetNeighbour(destination, direction);
        }
        if (destination != currentNode)
        {
            slideCoroutine = StartCoroutine(SlideTo(destination));
        }
    }

    // Leaves the current node, holds the destination while sliding, then settles on it
    private IEnumerator SlideTo(SlideCratePuzzleNode destination)
    {
        // Leave activatables fire as the slide starts, and the crate is registered on the
        // destination before it moves.
        RemoveCurrentNode(true);
        currentNode = destination;
        currentNode.SetCrate(this);
        isMoving = true;
        UpdateInteractions();

        Vector3 startPosition = transform.position;
        Vector3 targetPosition = destination.transform.position + nodePositionOffset;
        // The slide runs at constant speed: 4 units at slideSpeed 2 take 2 seconds, and a zero
        // distance skips the loop.
        float duration = Vector3.Distance(startPosition, targetPosition) / slideSpeed;
        // This uses scaled time, so the slide halts when the time scale is zero.
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(startPosition, targetPosition, time / duration);
            yield return null;
        }
        transform.position = targetPosition;

        slideCoroutine = null;
        isMoving = false;
        // Stay activatables and neighbour refreshes wait until the crate arrives.
        ActivateAll(destination.activateOnBoxStay);
        destination.UpdateCratesOnNeighborNodes();
        UpdateInteractions();
    }

    private SlideCratePuzzleNode GetNeighbour(SlideCratePuzzleNode node, int direction)
    {
        switch (direction)
        {
            case 0:
                return node.northNode;
            case 1:
                return node.eastNode;
            case 2:
                return node.southNode;
            // 3 and any other value map to west.
            default:
                return node.westNode;
        }
    }

    private void ActivateAll(List<Activatable> activatables)
    {
        // Null lists and null entries are skipped.
        if (activatables != null)
        {
            foreach (Activatable activatable in activatables)
            {
                if (activatable != null)
                {
                    activatable.Activate();
                }
            }
        }
    }
}
