/*
 * Coordinates a lights-out style stone puzzle. A press flips every stone that shares the pressed
 * creature or shape, and the puzzle is solved once every stone is down, which fires the listed
 * Activatables. The reset button is raised on any press and lowered on a solve or a reset.
 * ResetStonePuzzle returns the stones to their start states, and GetPuzzleReferences wires the
 * child stones to this manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StonePuzzleManager : MonoBehaviour
{
    public enum StoneCreatureType
    {
        None = -1,
        Land,
        Sea,
        Life,
        Sky,
        Sun,
        Star,
        Moon
    }
    public enum StoneShapeType
    {
        None = -1,
        Circle,
        Square,
        Triangle
    }

    public bool puzzleComplete;

    public StoneButton resetButton;
    public List<StoneButton> myStones = new List<StoneButton>();
    public List<Activatable> myActivatables = new List<Activatable>();

    [SerializeField]
    public List<StoneCreatureShapePrefabCorrelation> creatureShapeObjects = new List<StoneCreatureShapePrefabCorrelation>();

    public void PressedStone(StoneCreatureType pressedCreatureType, StoneShapeType pressedShapeType)
    {
        if(resetButton != null)
        {
            if(resetButton.inUpPosition == false)
            {
                resetButton.ForceUpPosition();
            }
        }
        foreach (StoneButton stone in myStones)
        {
            stone.TrySwapPosition(pressedCreatureType, pressedShapeType);
        }
        // The flag latches: after the first solve, later presses still flip stones but never fire
        // the Activatables again, and ResetStonePuzzle does not clear it.
        if(puzzleComplete == false)
        {
            if (PuzzleComplete())
            {
                puzzleComplete = true;
                if(resetButton != null)
                {
                    resetButton.ForceDownPosition();
                }
                foreach (Activatable activatable in myActivatables)
                {
                    activatable.Activate();
                }
            }
        }
    }

    protected bool PuzzleComplete()
    {
        bool puzzleComplete = true;
        for (int i = 0; i < myStones.Count; i++)
        {
            if(myStones[i].inUpPosition == true)
            {
                // Setting i to Count ends the loop at the first stone that is up; an empty list
                // counts as solved.
                i = myStones.Count;
                puzzleComplete = false;
            }
        }
        return puzzleComplete;
    }

    public void ResetStonePuzzle()
    {
        if(resetButton != null)
        {
            resetButton.ForceDownPosition();
        }
        foreach (StoneButton stone in myStones)
        {
            stone.ResetPosition();
        }
    }

    public GameObject GetStoneObjectFor(StoneCreatureType creatureType, StoneShapeType shapeType)
    {
        GameObject returnGO = null;
        foreach(StoneCreatureShapePrefabCorrelation correlation in creatureShapeObjects)
        {
            // With duplicate pairs the last match wins; no match returns null.
            if(correlation.creatureType == creatureType && correlation.shapeType == shapeType)
            {
                returnGO = correlation.creatureShapePrefab;
            }
        }

        return returnGO;
    }
    public void GetPuzzleReferences()
    {
        // Requires a child with StoneButtonPuzzleResetActivatable; without one tempButton is null
        // and the next line throws.
        StoneButtonPuzzleResetActivatable tempButton = GetComponentInChildren<StoneButtonPuzzleResetActivatable>();

        resetButton = tempButton.GetComponent<StoneButton>();
        // The reset button is excluded, and the other children are sorted by GameObject name so
        // the list order is stable.
        myStones = GetComponentsInChildren<StoneButton>().Where( button => button != resetButton ).OrderBy( button => button.name ).ToList();

        for(int i = 0; i < myStones.Count; i++)
        {
            myStones[i].myPuzzleManager = this;
            myStones[i].AssignSubComponents();
        }

        resetButton.myPuzzleManager = this;
    }
}
