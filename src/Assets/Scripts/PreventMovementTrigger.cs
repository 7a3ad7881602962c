/*
 * Trigger volume that blocks one direction of player movement while the player is inside it. When
 * a collider tagged "Player" enters, its PlayerCharacterController and PlayerMovement components
 * are looked up and cached, and the flag for myType is set. Leaving or disabling the volume clears
 * that flag. PlayerCharacterController then clamps the matching input axis in its FixedUpdate.
 */
using UnityEngine;

public class PreventMovementTrigger : MonoBehaviour
{
    public bool debug = false;
    /// <summary>
    /// Values double as indices into PlayerCharacterController.preventedMovement, which is sized
    /// from this enum's count, so their order matters.
    /// </summary>
    public enum MovementType
    {
        Forward,
        Backward,
        Left,
        Right
    }
    public MovementType myType;
    /// <summary>
    /// Cached on first entry and kept after exit, so later calls reuse the first player found.
    /// </summary>
    PlayerCharacterController currentController;
    PlayerMovement movementController;

    private void OnDisable()
    {
        //If this object gets deactivated above the player (like gameOverUI)
        //Needs to set the state off anyway
        if (currentController != null)
        {
            currentController.preventedMovement[(int)myType] = false;
        }
        if (movementController != null)
        {
            // Both flags are cleared whatever myType is, whereas exit clears only the flag
            // matching myType.
            movementController.preventBack = false;
            movementController.preventForward = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (debug)
        {
            Debug.Log("OnTriggerEnter(" + other.name + ")", other.gameObject);
        }

        if (other.tag == "Player")
        {
            if (currentController == null)
            {
                currentController = other.GetComponent(typeof(PlayerCharacterController)) as PlayerCharacterController;
            }
            if (currentController != null)
            {
                currentController.preventedMovement[(int)myType] = true;
            }
            if (movementController == null)
            {
                movementController = other.GetComponent(typeof(PlayerMovement)) as PlayerMovement;
            }
            if (movementController != null)
            {
                // PlayerMovement has flags only for back and forward, so Left and Right volumes
                // affect only the controller's list.
                if (myType == MovementType.Backward)
                {
                    movementController.preventBack = true;
                }
                if (myType == MovementType.Forward)
                {
                    movementController.preventForward = true;
                }
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (debug)
        {
            Debug.Log("OnTriggerExit(" + other.name + ")", other.gameObject);
        }
        if (other.tag != "Player")
        {
            return;
        }
        if (currentController != null)
        {
            currentController.preventedMovement[(int)myType] = false;
        }
        if (movementController != null)
        {
            if (myType == MovementType.Backward)
            {
                movementController.preventBack = false;
            }
            if (myType == MovementType.Forward)
            {
                movementController.preventForward = false;
            }
        }
    }
}
