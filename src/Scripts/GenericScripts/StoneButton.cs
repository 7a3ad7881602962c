/*
 * Implements one stone of a toggle puzzle. The stone is either up or down, its collider is enabled
 * only while up, and each move plays the matching legacy animation. A press reports the stone's
 * creature and shape to the StonePuzzleManager, which calls TrySwapPosition on each stone, so
 * every stone sharing either type flips with a sound. ResetPosition restores the startUp state,
 * and the Force methods set a state without sound, as the manager does for the reset button.
 */
using UnityEngine;

public class StoneButton : MonoBehaviour
{
    public bool resetButton;

    public StonePuzzleManager.StoneCreatureType myCreatureType = StonePuzzleManager.StoneCreatureType.None;
    public StonePuzzleManager.StoneShapeType myShapeType = StonePuzzleManager.StoneShapeType.None;

    /// <summary>
    /// The types last applied by UpdateStoneObject; only that method writes them.
    /// </summary>
    protected StonePuzzleManager.StoneCreatureType setCreatureType = StonePuzzleManager.StoneCreatureType.None;
    protected StonePuzzleManager.StoneShapeType setShapeType = StonePuzzleManager.StoneShapeType.None;

    public bool startUp;
    public bool inUpPosition;
    public GameObject stoneObject;
    public Collider myCol;

    [Space]
    public PlayLegacyAnimation upAnimation;
    public PlaySoundOnActivate upSound;
    [Space]
    public PlayLegacyAnimation downAnimation;
    public PlaySoundOnActivate downSound;
    [Space]
    public StonePuzzleManager myPuzzleManager;

    public void Start()
    {
        ResetPosition();
    }

    public void TrySwapPosition(StonePuzzleManager.StoneCreatureType checkCreatureType, StonePuzzleManager.StoneShapeType checkShapeType)
    {
        // A match on either type is enough: pressing Sea/Circle flips every Sea stone and every
        // Circle stone, including the pressed one. A None field matches a press that carries None.
        if(checkCreatureType == myCreatureType || checkShapeType == myShapeType)
        {
            SwapPosition();
        }
    }

    public void ForceUpPosition()
    {
        inUpPosition = true;
        if (upAnimation != null)
        {
            upAnimation.Activate();
        }
        // The collider always follows inUpPosition, so only up stones have an active collider.
        myCol.enabled = inUpPosition;
    }
    public void ForceDownPosition()
    {
        inUpPosition = false;
        if (downAnimation != null)
        {
            downAnimation.Activate();
        }
        myCol.enabled = inUpPosition;
    }
    protected void SwapPosition()
    {
        if (inUpPosition)
        {
            inUpPosition = false;
            if(downAnimation != null)
            {
                downAnimation.Activate();
            }
            if(downSound != null)
            {
                downSound.Activate();
            }
        }
        else
        {
            inUpPosition = true;
            if (upAnimation != null)
            {
                upAnimation.Activate();
            }
            if (upSound != null)
            {
                upSound.Activate();
            }
        }
        myCol.enabled = inUpPosition;
    }

    public void ResetPosition()
    {
        if(startUp)
        {
            inUpPosition = true;
            if (upAnimation != null)
            {
                upAnimation.Activate();
            }
        }
        else
        {
            inUpPosition = false;
            if(downAnimation != null)
            {
                downAnimation.Activate();
            }
        }
        myCol.enabled = inUpPosition;
    }

    public void PressedStone()
    {
        if (myPuzzleManager != null)
        {
            myPuzzleManager.PressedStone(myCreatureType, myShapeType);
        }
    }

    public void OnValidate()
    {
    }

    [ContextMenu("Update Stone Object")]
    protected void UpdateStoneObject()
    {
        if(myPuzzleManager != null)
        {
            GameObject newStone = myPuzzleManager.GetStoneObjectFor(myCreatureType, myShapeType);
            if(newStone != null)
            {
                // The prefab copy is parented under this stone at its local origin; any earlier
                // stoneObject is left in place and only the reference changes.
                GameObject copyStone = Instantiate(newStone);
                copyStone.transform.parent = transform;
                copyStone.transform.localPosition = Vector3.zero;

                stoneObject = copyStone;
            }
            else
            {
                stoneObject = null;
            }

            setCreatureType = myCreatureType;
            setShapeType = myShapeType;
        }
        else
        {
            // Without a manager nothing changes, including the recorded types.
            Debug.LogError("STONE PUZZLE ERROR: PuzzleManager Not Set", this);
        }
    }
    public void AssignSubComponents()
    {

    }
}
