/*
 * Prototype crank that snaps a load transform onto one of a list of position markers. It clamps at
 * both ends instead of wrapping, and enables and raises the slingshot target whenever the load is
 * off position 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultistateCrankPrototypeController : MonoBehaviour
{

    public Transform loadTransform;
    public List<Transform> loadPositions;
    public int startingLoadPositionIndex;
    [SerializeField]
    [ShowOnly]
    protected int currentLoadPositionIndex;

    public ActivateTimelineWithActivatable myATWT;
    public SlingshotTarget shootableTarget;
    public Transform shootableTargetRootTransform;

    void Start()
    {
        if (loadPositions == null)
        {
            loadPositions = new List<Transform>();
        }

        currentLoadPositionIndex = startingLoadPositionIndex;
        MoveLoad();
    }

    public void ChangePosition()
    {
        // The direction comes from the activator's isSecondary flag: secondary steps forward, and
        // any other activation steps back.
        if (myATWT.isSecondary)
        {
            NextPosition();
        }
        else
        {
            PreviousPosition();
        }
    }

    private void NextPosition()
    {
        // Stays on the last position: with 4 positions, index 3 remains 3.
        currentLoadPositionIndex = Mathf.Min(currentLoadPositionIndex + 1, loadPositions.Count - 1);
        MoveLoad();
    }

    private void PreviousPosition()
    {
        currentLoadPositionIndex = Mathf.Max(currentLoadPositionIndex - 1, 0);
        MoveLoad();
    }

    public void ResetPosition()
    {
        currentLoadPositionIndex = 0;
        MoveLoad();
    }

    private void MoveLoad()
    {
        if (loadTransform != null)
        {
            // An index outside the list, such as a starting index past the end, leaves the load
            // where it is but still updates the target below.
            if (0 <= currentLoadPositionIndex && currentLoadPositionIndex < loadPositions.Count)
            {
                loadTransform.position = loadPositions[currentLoadPositionIndex].position;
            }
        }

        if (shootableTarget != null)
        {
            shootableTarget.enabled = currentLoadPositionIndex > 0;
            shootableTargetRootTransform.localPosition = currentLoadPositionIndex > 0 ? new Vector3(0, .35f, 0) : Vector3.zero;
        }
    }
}
