/*
 * Runs a scripted cart ride. When the player enters the trigger, controls are switched off and the
 * player is pulled horizontally onto the riding position, then parented to it and frozen while the
 * dolly cart accelerates along its track. EndCartRide, called from the end trigger, restores the
 * player's parent and launches the player forward and up; after a delay it re-enables controls and
 * deactivates this object. A checkpoint reset clears the stored player so FixedUpdate stops
 * driving it.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CartRide : MonoBehaviour
{
    public Transform cartTransform;
    public PlayerMovement_Base player;
    public Transform ridingPosition;
    public Collider myCollider;
    public bool playerInCart = false;
    public Animator myCartAnimator;
    public float maxCartSpeed = 10f;
    public GameObject myCartCamera;
    public CinemachineDollyCart dollyCart;
    public float cartAccelleration;
    public float verticleLaunchForce = 6.0f;
    public float delayToPlayerControl = 2f;



    private void OnEnable()
    {
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }

    private void OnDisable()
    {
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }

    private void SaveManager_checkPointResetStarted()
    {
        player = null;
    }

    // Start is called before the first frame update
    public void Start()
    {
        // The cart animation stays still until the ride starts; FixedUpdate later ties its speed
        // to the dolly cart's speed.
        myCartAnimator.speed = 0;
    }


    public void OnTriggerEnter(Collider c)
    {
        if (c.gameObject == PlayerManager.instance.player)
        {
            player = c.GetComponent<PlayerMovement_Base>();
            ControlManager.instance.DisableAllPlayerControls(this);
            // Switching off the trigger keeps later contacts from starting the ride again.
            myCollider.enabled = false;
        }
    }


    public void FixedUpdate()
    {
        if (player != null)
        {
            if (!playerInCart)
            {
                // The distance includes height, so this passes only when the player is also within
                // 0.1 units vertically; dropping below the riding position is the other way in.
                if (Vector3.Distance(player.transform.position, ridingPosition.position) < 0.1f)
                {
                    PlaceInCart();
                }
                else
                {
                    Vector3 rPos = new Vector3(ridingPosition.position.x, player.transform.position.y, ridingPosition.position.z);
                    // A smaller height gap pulls faster: a 0.5 gap gives 5 / 0.5 = 10, while gaps
                    // of 2.5 or more fall to the minimum of 2.
                    float lerpSpeed = Mathf.Max(2f, 5f / Mathf.Abs(player.transform.position.y - ridingPosition.position.y));
                    player.transform.position = Vector3.Lerp(player.transform.position, rPos, Time.deltaTime * lerpSpeed);

                    if (player.myRB != null)
                    {
                        // Horizontal velocity is damped toward zero at the same rate while
                        // vertical velocity is kept, so gravity still brings the player down.
                        Vector3 velocity = player.myRB.velocity;
                        velocity = Vector3.Lerp(velocity, Vector3.zero, Time.deltaTime * lerpSpeed);
                        player.myRB.velocity = new Vector3(velocity.x, player.myRB.velocity.y, velocity.z);
                    }

                    if (player.transform.position.y < ridingPosition.position.y)
                    {
                        PlaceInCart();
                    }
                }
            }
            else
            {
                // Pins the player to the seat on every physics step while riding.
                player.transform.localPosition = Vector3.zero;
                dollyCart.m_Speed += Time.deltaTime * cartAccelleration;
                // Speed grows by cartAccelleration per second and is clamped at maxCartSpeed; the
                // animator plays at the same value.
                dollyCart.m_Speed = Mathf.Min(dollyCart.m_Speed, maxCartSpeed);
                myCartAnimator.speed = dollyCart.m_Speed;
            }
        }
    }

    public void PlaceInCart()
    {
        // Saved so EndCartRide can restore the player's place in the hierarchy.
        playerOriginalParent = player.transform.parent;
        player.transform.SetParent(ridingPosition);
        player.transform.localPosition = Vector3.zero;

        if (player.myRB != null)
        {
            // All position and rotation axes are frozen so physics cannot pull the player out of
            // the seat while parented.
            player.myRB.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }

        if(myCartCamera != null)
        {
            myCartCamera.SetActive(true);
        }

        playerInCart = true;
    }

    private Transform playerOriginalParent;

    public void EndCartRide()
    {
        playerInCart = false;

        if (player != null)
        {
            player.transform.SetParent(playerOriginalParent);
            // Only yaw is kept, so the player leaves upright whatever the cart's tilt.
            player.transform.eulerAngles = new Vector3(0, player.transform.eulerAngles.y, 0);
            player.LetRigidbodyControlMovementForTime(delayToPlayerControl);

            if (player.myRB != null)
            {
                // Back to freezing rotation only, so physics can move the player again.
                player.myRB.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
                // Launch speed comes from the animator speed, which equals the cart speed at the
                // end: at speed 10 the player leaves at 10 along the seat's forward axis, plus
                // verticleLaunchForce upward.
                Vector3 launchForce = (ridingPosition).transform.forward * myCartAnimator.speed;
                launchForce.y = verticleLaunchForce;
                player.myRB.velocity = launchForce;
                if (player.myPlayerAnimation != null)
                {
                    player.myPlayerAnimation.SetBool("PreserveFallTime", true);
                    player.myPlayerAnimation.forceLandingRoll = true;
                    player.myPlayerAnimation.BecomeAirborne();
                }
            }

            player = null;
        }

        if (myCartCamera != null)
        {
            myCartCamera.SetActive(false);
        }

        // Runs even when no player is stored, so controls are re-enabled and the object
        // deactivated after delayToPlayerControl seconds.
        StartCoroutine(EnablePlayerControl());
    }

    IEnumerator EnablePlayerControl()
    {
        yield return new WaitForSeconds(delayToPlayerControl);
        ControlManager.instance.EnableAllPlayerControls(this);
        this.gameObject.SetActive(false);
    }
}
