/*
 * Holds a jump's end point transform and jump power; it declares no methods.
 */
using UnityEngine;

public class JumpSpot : MonoBehaviour
{
    public Transform endPoint;

    public float jumpPower;
}
