/*
 * Tags an object whose Camera FixedCameraManager collects at start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixedCamera : MonoBehaviour {

    //! Public Members
    public Camera myCamera;
}
