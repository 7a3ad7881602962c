/*
 * Holds per-object alignment settings: modes, direction, a terrain and a layer mask whose default
 * of -1 selects every layer.
 */
using UnityEngine;

[SelectionBase]
public class AlignmentSubject : MonoBehaviour
{
    public AlignmentTools.AlignmentMode alignmentMode;
    public AlignmentTools.RotationMode rotationMode;
    public AlignmentTools.Direction alignmentDirection;
    public Terrain terrain;
    public LayerMask layerMask = -1;
}
