/*
 * Drives a character from keyboard and gamepad axes with a small state machine. Outside
 * Interacting, Update reads input and moves the character forward or back along its facing, or
 * straight ahead at dashSpeed while the Dash coroutine holds Dashing. It then turns the character,
 * snaps it to the ground with a downward ray and passes interact presses to the Interactable whose
 * layer-9 trigger it is inside. An Interactable starts an interaction by calling
 * SqueezeThroughWall or LeaveScent. Update then ignores input, aligns to the start marker and
 * moves to the end marker, or ends a scent drop, before returning to Standing.
 */
using UnityEngine;
using System.Collections;
using static InteractPlayer;

public class CharacterMaybe : MonoBehaviour
{
	public CharacterState myCharacterState;
	public InteractionState myInteractionState;
	public Animator myAnimator;

	private float forwardVelocity;
	private float turningVelocity;

	public float movementSpeed;
	public float turningSpeed;

	public float dashSpeed;
	public float dashTime;
	public float dashCooldownTime;
	/// <summary>
	/// This holds the absolute Time.time when the next dash is allowed, not a countdown.
	/// </summary>
	private float dashCooldownTimer;

	public float groundRaycastDistance;
	public float groundRaycastHeightOffset;

	public Interactable currentInteractable;

	//Interactions
	public bool interactionAligning;
	public float interactionAlignmentSpeed;
	public float interactionSpeed;
	public GameObject interactionStart;
	public GameObject interactionEnd;

	// Rigidbodies
	public Rigidbody _ridgidbody;
	public Vector3 forceAxis;

	public bool debug;

	// Use this for initialization
	void Start()
	{
		// Zero lets a dash start immediately.
		dashCooldownTimer = 0f;

		// Rigidbody stuff
		_ridgidbody = GetComponent<Rigidbody>();
		forceAxis = new Vector3(1.0f, 0.0f, 1.0f);
	}

	// Update is called once per frame
	void Update()
	{
		// While Interacting, all input is ignored, including further interact presses.
		if (myCharacterState != CharacterState.Interacting)
		{
			//Handle Input
			forwardVelocity = Input.GetAxis("Vertical");
			// These axes feed movement below only; they are not used while Dashing except for
			// turning.
			turningVelocity = Input.GetAxis("Horizontal");

			if (Input.GetAxis("Jump") > .1f && Time.time > dashCooldownTimer)
			{
				StartCoroutine(Dash());
			}

			if (myCharacterState != CharacterState.Dashing)
			{
				//move the character if it needs to ( forward / backward only !)
				if (Mathf.Abs(forwardVelocity) > .1f)
				{
					// There is a 0.1 dead zone: an axis of 0.05 falls to Standing. The Animator
					// gets the absolute value, so backing up drives the same Forward blend as
					// walking forward.
					myCharacterState = CharacterState.Moving;
					if (myAnimator != null)
					{
						myAnimator.SetFloat("Forward", Mathf.Abs(forwardVelocity));
					}

					// Movement is in local space, and a negative axis moves the character
					// backward.
					transform.Translate(Vector3.forward * forwardVelocity * movementSpeed * Time.deltaTime, Space.Self);

				}
				else
				{
					// Moving or Standing is rewritten every non-dash frame, replacing a Jumping
					// state set on the previous frame.
					myCharacterState = CharacterState.Standing;
					if (myAnimator != null)
					{
						myAnimator.SetFloat("Forward", 0);
					}
				}
			}
			else // In Dash state...
			{
				// A dash always goes forward at full dashSpeed, whatever the vertical axis.
				transform.Translate(Vector3.forward * dashSpeed * Time.deltaTime, Space.Self);
			}

			//turn the character if it needs to
			if (Mathf.Abs(turningVelocity) > 0)
			{
				// Turning has no dead zone; any nonzero horizontal axis rotates the character
				// around world up.
				transform.Rotate(Vector3.up * turningVelocity * turningSpeed * Time.deltaTime);
			}

			//check to make sure character is on the ground
			RaycastHit hit = new RaycastHit();
			// The ray starts groundRaycastHeightOffset above the pivot. Example: with offset 1 and
			// distance 2, ground up to 1 unit below the pivot is found.
			Ray ray = new Ray(new Vector3(transform.position.x, transform.position.y + groundRaycastHeightOffset, transform.position.z), Vector3.down);
			// Inverting the mask excludes both trigger layers, so trail and interaction volumes
			// never count as ground.
			LayerMask rayMask = LayerMask.GetMask("Trail Trigger", "Interaction Trigger");
			rayMask = ~rayMask;

			// On a hit only the y position snaps to the hit point; x and z are kept.
			if (Physics.Raycast(ray, out hit, groundRaycastDistance, rayMask))
			{
				Vector3 pos = transform.position;
				pos.y = hit.point.y;
				transform.position = pos;
			}
			else
			{
				// With no ground found, the character sinks at movementSpeed per second along its
				// local down axis.
				myCharacterState = CharacterState.Jumping;
				transform.Translate(Vector3.down * movementSpeed * Time.deltaTime, Space.Self);
			}

			// Handle Interactables
			if (Input.GetKeyDown (KeyCode.E) || Input.GetKeyDown(KeyCode.Joystick1Button0))
			{
                Interact();
			}
		}
		else   //state == interacting ---------------------------------------------------------------------------
		{
			//If Aligning, Move towards the spot
			if (interactionAligning)
			{
				// Lerping by deltaTime × speed each frame closes a fixed fraction of the gap, so
				// the approach slows as it nears the marker.
				transform.position = Vector3.Lerp(transform.position, interactionStart.transform.position, Time.deltaTime * interactionAlignmentSpeed);
				transform.rotation = Quaternion.Lerp(transform.rotation, interactionStart.transform.rotation, Time.deltaTime * interactionAlignmentSpeed);

				// The snap and the end of alignment need both position within 0.1 units and
				// rotation within 0.1 degrees.
				if (Vector3.Distance(transform.position, interactionStart.transform.position) < .1f && Quaternion.Angle(transform.rotation, interactionStart.transform.rotation) < .1f)
				{
					transform.position = interactionStart.transform.position;
					transform.rotation = interactionStart.transform.rotation;
					interactionAligning = false;
				}

			}
			else //handle interaction animations / movement
			{
				switch (myInteractionState)
				{
					case InteractionState.Squeezing:
					{
						// Only position is lerped here; rotation stays as the alignment left it.
						transform.position = Vector3.Lerp(transform.position, interactionEnd.transform.position, Time.deltaTime * interactionSpeed);

						if (Vector3.Distance(transform.position, interactionEnd.transform.position) < .1f)
						{
							transform.position = interactionEnd.transform.position;
							myInteractionState = InteractionState.None;
							myCharacterState = CharacterState.Standing;
						}
						break;
					}
					case InteractionState.LeavingScent:
					{
						// The scent drop finishes on the first non-aligning Interacting frame,
						// with no movement.
						myInteractionState = InteractionState.None;
						myCharacterState = CharacterState.Standing;
						break;
					}
					default:
					{
						break;
					}
				}
			}
		}
	}



	IEnumerator Dash()
	{
		myCharacterState = CharacterState.Dashing;
		// The cooldown is set at once, so a held Jump does not restart the dash next frame. It is
		// timed from the dash start: a dashCooldownTime shorter than dashTime allows a new dash
		// during one.
		dashCooldownTimer = Time.time + dashCooldownTime;

		if (myAnimator != null)
		{
			myAnimator.SetFloat("Forward", 1f);
			// The Animator plays at double speed for the dash and returns to 1 afterwards.
			myAnimator.speed = 2f;
		}

		yield return new WaitForSeconds(dashTime);

		// Moving is only an interim value; the next non-dash frame of Update replaces it based on
		// input.
		myCharacterState = CharacterState.Moving;

		if (myAnimator != null)
		{
			myAnimator.SetFloat("Forward", 0f);
			myAnimator.speed = 1f;
		}
	}

	public void Interact()
	{
		if (debug) Debug.Log("Interaction: " + myInteractionState, this);
		// Nothing happens when no layer-9 trigger has been entered.
		if (currentInteractable != null)
		{
			currentInteractable.Interact(this.gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (debug) Debug.Log("Character entered trigger \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject);
		// Layer 9 is compared by raw number. GetComponent gives null when the trigger has no
		// Interactable, which leaves nothing to interact with.
		if (other.gameObject.layer == 9)
		{
			currentInteractable = other.GetComponent<Interactable>();
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (debug) Debug.Log("Character exited trigger \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject);
		// Leaving any layer-9 trigger clears the current interactable, even if another such
		// trigger still overlaps.
		if (other.gameObject.layer == 9)
		{
			currentInteractable = null;
		}
	}

	public void SqueezeThroughWall(GameObject startObject, GameObject endObject)
	{
		myCharacterState = CharacterState.Interacting;
		myInteractionState = InteractionState.Squeezing;

		// Both markers must be non-null, because Update reads their transforms every frame of the
		// interaction.
		interactionAligning = true;
		interactionStart = startObject;
		interactionEnd = endObject;
	}

	public void LeaveScent()
	{
		// This skips alignment; if interactionAligning is still true from before, Update aligns to
		// interactionStart first.
		myCharacterState = CharacterState.Interacting;
		myInteractionState = InteractionState.LeavingScent;
	}
}
