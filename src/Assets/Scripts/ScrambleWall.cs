/*
 * Marks a wall the player can scramble over. GetHeight turns one of four fixed height settings
 * into metres, and ActivateActivatables fires a set of Activatables on request.
 */
using UnityEngine;

public class ScrambleWall : MonoBehaviour
{
    public enum ScrambleWallHeight { HalfMeter, OneMeter, TwoMeters, FourMeters }
    public ScrambleWallHeight myHeight;
    public Activatable[] activatables;

    public float GetHeight()
    {
        switch (myHeight)
        {
            case ScrambleWallHeight.HalfMeter:
                return 0.5f;
            case ScrambleWallHeight.OneMeter:
                return 1;
            case ScrambleWallHeight.TwoMeters:
                return 2;
            case ScrambleWallHeight.FourMeters:
                return 4;
        }

        // Reached only for an enum value outside the four named cases, such as an integer cast to
        // the enum.
        return 0;
    }

    public void ActivateActivatables()
    {
        // A null array is skipped, and so are null entries inside it.
        if (activatables != null)
        {
            foreach (Activatable act in activatables)
            {
                if (act != null)
                {
                    act.Activate();
                }
            }
        }
    }
}
