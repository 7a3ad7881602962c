/*
 * Drives the player through scripted interactions. Trigger callbacks remember the interactable
 * under the player, holding the Interact axis hands the player object to it, and
 * SqueezeThroughWall starts a squeeze. During an interaction, Update first eases the player onto
 * the start marker, shrinks the capsule colliders and forces crouching. It then eases the player
 * to the end marker and restores normal collider size and control. New interaction input is
 * ignored until the state returns to Standing.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class InteractPlayer : MonoBehaviour
{
    public enum CharacterState {
        Standing,
        Moving,
        Dashing,
        Jumping,
        Climbing,
        Interacting
    }
    /// <summary>
    /// Only Interacting and Standing are set in this class, and Interacting blocks new interaction
    /// input.
    /// </summary>
    public CharacterState myCharacterState;
    public enum InteractionState {
        None,
        Squeezing,
        LeavingScent
    }
    public InteractionState myInteractionState;
    public Interactable currentInteractable;
    /// <summary>
    /// True while the player is still moving onto interactionStart; the main interaction step waits
    /// for it.
    /// </summary>
    public bool interactionAligning;
    public float interactionAlignmentSpeed;
    public float interactionSpeed;
    public GameObject interactionStart;
    public GameObject interactionEnd;
    public ThirdPersonUserControl myThirdControl;
    public CapsuleCollider[] myCaps;
    public bool debug;

    private void Start() {
        // Collects every capsule on this object so the squeeze can resize all of them together.
        myCaps = gameObject.GetComponents<CapsuleCollider>();
    }

    void Update()
    {
        if (myCharacterState != CharacterState.Interacting) {
            // The axis is polled every frame, so holding it above 0.1 calls Interact again each
            // frame until an interaction changes the state.
            if (Input.GetAxis("Interact") > 0.1f) {
                Interact();
            }
        }
        else {
            if (interactionAligning) {
                // Lerping by a per-frame fraction gives an ease-out approach. For example, speed 5
                // at 0.02 s per frame covers 10% of the remaining gap each frame, so it never
                // lands exactly and needs the snap below.
                transform.position = Vector3.Lerp(transform.position, interactionStart.transform.position, Time.deltaTime * interactionAlignmentSpeed);

                transform.rotation = Quaternion.Lerp(transform.rotation, interactionStart.transform.rotation, Time.deltaTime * interactionAlignmentSpeed);

                // Position must be within 0.1 units and rotation within 0.1 degrees before
                // snapping, so aligning can continue after the position has settled.
                if (Vector3.Distance(transform.position, interactionStart.transform.position) < 0.1f && Quaternion.Angle(transform.rotation, interactionStart.transform.rotation) < 0.1f) {
                    //end of aligning
                    transform.position = interactionStart.transform.position;
                    transform.rotation = interactionStart.transform.rotation;
                    interactionAligning = false;
                    if (myInteractionState == InteractionState.Squeezing) {
                        foreach (CapsuleCollider cap in myCaps) {
                            // Halves the capsule while keeping its centre at half its height (0.8
                            // tall, centre 0.4), so the bottom stays at local y 0.
                            cap.height = 0.8f;
                            Vector3 newCenter = cap.center;
                            newCenter.y = 0.4f;
                            cap.center = newCenter;
                        }
                        myThirdControl.crouchOverride = true;
                    }
                }
            }
            else {
                switch(myInteractionState) {
                    case InteractionState.Squeezing:
                        transform.position = Vector3.Lerp(transform.position, interactionEnd.transform.position, Time.deltaTime * interactionSpeed);
                        
                        // Uses the same 0.1 unit snap as alignment. On arrival the capsules return
                        // to 1.6 tall with centre 0.8, and crouching is released.
                        if(Vector3.Distance(transform.position, interactionEnd.transform.position) < 0.1f) {
                            //end of interaction
                            transform.position = interactionEnd.transform.position;
                            myInteractionState = InteractionState.None;
                            myCharacterState = CharacterState.Standing;
                            foreach (CapsuleCollider cap in myCaps) {
                                cap.height = 1.6f;
                                Vector3 newCenter = cap.center;
                                newCenter.y = 0.8f;
                                cap.center = newCenter;
                            }
                            myThirdControl.crouchOverride = false;
                        }
                        break;
                    // Leaving scent has no motion here, so it finishes on the first frame after it
                    // is set.
                    case InteractionState.LeavingScent:
                        myInteractionState = InteractionState.None;
                        myCharacterState = CharacterState.Standing;
                        break;
                    default:
                        
                        break;
                }
            }
            
        }
    }

    public void Interact() { //currentInteractable does the actual interaction
        if(debug) Debug.Log("Interaction: " + myInteractionState, this);

        if (currentInteractable != null) {
            currentInteractable.Interact(gameObject);
        }
    }

    private void OnTriggerEnter (Collider other) {
        if(debug) Debug.Log("Character entered trigger \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject);
        if(other.gameObject.layer == 9) { //this is equal to the index of the Interactable layer, typically 9.
            // May store null if the object on that layer has no Interactable; Interact then does
            // nothing.
            currentInteractable = other.GetComponent<Interactable>();
        }
    }

    private void OnTriggerExit (Collider other) {
        if(debug) Debug.Log("Character exited trigger \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject);
        if(other.gameObject.layer == 9) { //this is equal to the index of the Interactable layer, typically 9.
            // Leaving any trigger on the layer clears the reference, even if another trigger on
            // that layer is still overlapping.
            currentInteractable = null;
        }
    }

    /// <summary>
    /// Enters the interacting state with aligning first. The two markers supply the start pose and
    /// the end position.
    /// </summary>
    public void SqueezeThroughWall(GameObject startObject, GameObject endObject) {
        myCharacterState = CharacterState.Interacting;
        myInteractionState = InteractionState.Squeezing;
        interactionAligning = true;
        interactionStart = startObject;
        interactionEnd = endObject;
    }
}
