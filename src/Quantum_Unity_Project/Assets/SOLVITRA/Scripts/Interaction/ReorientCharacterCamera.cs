/*
 * Reorients the character camera on activation using the per-axis orient types, finding the camera
 * utilities in the scene when none is assigned.
 */
using UnityEngine;

public class ReorientCharacterCamera : Activatable
{
    public CharacterCameraUtilities myCharacterCameraUtilities;
    public CharacterCameraUtilities.OrientType orientX = CharacterCameraUtilities.OrientType.MatchCurrent;
    public CharacterCameraUtilities.OrientType orientY = CharacterCameraUtilities.OrientType.MatchCurrent;

    [ContextMenu("Get Character Camera")]
    public void GetCharacterCamera()
    {
        if (myCharacterCameraUtilities == null)
        {
            // The scene is searched only when the field is unassigned, and the result is kept;
            // this can also be run from the context menu to fill the field ahead of time.
            myCharacterCameraUtilities = FindObjectOfType<CharacterCameraUtilities>();
        }
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        GetCharacterCamera();
        if (myCharacterCameraUtilities != null)
        {
            myCharacterCameraUtilities.ReorientCamera(orientX, orientY);
        }
    }
}
