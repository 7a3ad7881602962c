/*
 * Plain inspector data for one stage of a mobility spot: the stage kind, how the player is aligned
 * to a reference transform, which animation value to use, optional lerp points for moves without
 * animation, and a flag for the movement script. Other classes read these fields; this class has
 * no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobilitySpotStageInfo : MonoBehaviour
{
    /// <summary>
    /// The values are numbered out of order and each has an explicit number, because Unity saves an
    /// enum as its integer. Reordering the names is harmless, but renumbering one would change
    /// stages already set in scenes.
    /// </summary>
    public enum MobilitySpotStageType{Generic = 0,Climb_Ledge = 1,Climb_Begin = 6, Climb_End = 7, SqueezeTunnel = 2,Vault = 3,HidingSpot = 4,EnterHidingTable = 8, ExitHidingTable = 9, Balance_Begin = 10, Balance_End = 11, Zipline = 12, Squeeze_Through = 13};
    public MobilitySpotStageType myType;

    [Header ("Alignment Information")]
    public Transform referenceTransform;
    public float lerpTime;
    public bool requiresPosition;
    public bool requiresYRotation;
    public bool requiresXRotation;
    public bool requiresFacingTransform;
    public bool requiresDistance;
    public float requiredDistance;


    [Header ("Animation Data")]
    public string animationValue;
    public bool alignBeforeAnimating;
    public Transform lookTarget;


    [Header ("Non-Animation Data")]
    public bool useNonAnimationMobility;
    public List<Transform> lerpPoints;

    [Header ("Mobility Mode Info")]
    [Tooltip("This will set the boolean on the player movement script so that it knows if you're currently using a mobility spot.")]
    public bool usingMobilitySpot;
}
