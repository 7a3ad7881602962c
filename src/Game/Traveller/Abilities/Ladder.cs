/*
 * Holds ladder data: rung transforms, top and bottom dismount points with a disable flag for each
 * end, and a virtual camera.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

public class Ladder : MonoBehaviour
{
    public List<Transform> rungs;
    public Transform topDismountPoint, bottomDismountPoint;
    public bool disableTop, disableBottom;
    public CinemachineVirtualCamera myLadderCam;
}
