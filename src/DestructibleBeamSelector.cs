/*
 * Sets up a breakable beam obstacle from Inspector choices. OnValidate puts the beam pivot at a
 * height chosen by obstacle type and turns on exactly one of the two AI-interaction objects.
 * Start, which runs only in play mode, hides the placement cubes.
 */
using UnityEngine;

public class DestructibleBeamSelector : MonoBehaviour
{
    public enum ObstacleType
    {
        Jump,
        Run
    }

    public enum ObstacleAIInteraction
    {
        AutoBreak,
        HitAndBreak
    }

    public ObstacleType myType;
    public ObstacleAIInteraction aiInteractionType;
    public GameObject myBeamPivot;

    public GameObject myAutoBreak;
    public GameObject myHitAndBreak;

    public GameObject[] placementCubes;

    private void OnValidate()
    {
        if (myBeamPivot != null)
        {
            switch (myType)
            {
                case (ObstacleType.Jump):
                    // Jump keeps the pivot at local height 0, and Run raises it 1.5 units.
                    myBeamPivot.transform.localPosition = Vector3.up * 0.0f;
                    break;
                case (ObstacleType.Run):
                    myBeamPivot.transform.localPosition = Vector3.up * 1.5f;
                    break;
            }
        }
        else
        {
            Debug.LogError("Beam Pivot Not Assigned, Please Fix");
        }

        // Both objects must be assigned; if either one is missing, neither is toggled.
        if (myAutoBreak != null && myHitAndBreak != null)
        {
            switch (aiInteractionType)
            {
                case (ObstacleAIInteraction.AutoBreak):
                    myAutoBreak.SetActive(true);
                    myHitAndBreak.SetActive(false);
                    break;
                case (ObstacleAIInteraction.HitAndBreak):
                    myAutoBreak.SetActive(false);
                    myHitAndBreak.SetActive(true);
                    break;
            }
        }
    }

    private void Start()
    {
        if (placementCubes != null)
        {
            // The cubes stay visible while editing and are hidden only once play starts.
            foreach (GameObject cube in placementCubes)
            {
                cube.SetActive(false);
            }
        }
    }
}
