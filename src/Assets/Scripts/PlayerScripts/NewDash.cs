/*
 * Moves the player forward a set distance over a set time in physics steps. A face-on wall hit
 * turns the move into a wall scramble, and leaving the ground turns it into a jump. UseAbility
 * checks the cooldown and the free space ahead, then starts the DashNow coroutine, which runs the
 * movement while player controls are disabled. OnCollisionEnter and Jump change the shared state
 * (travelDirection, dashTimeRemaining, the climbing and jumping flags), and the coroutine reads
 * that state on its next step. When the timer runs out the coroutine restores gravity, upright
 * rotation, the cooldown and the controls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewDash : PlayerAbility
{
    public PlayerCharacter myCharacter;
    /// <summary>
    /// Free distance needed ahead before a dash starts; UseAbility replaces a value of zero or less
    /// with 1.
    /// </summary>
    public float minimumDashSpace;

    public float dashDuration;
    public float dashDistance;
    public float scrambleUpDistance;
    public AnimationCurve wallHeightFactor;
    public float jumpPower;
    public float jumpSpeed;

    public float dashCooldownTime;
    /// <summary>
    /// Time.time after which the next dash may start; it is zero at Start, so the first dash has no
    /// wait.
    /// </summary>
    float dashCooldownTimer;

    /// <summary>
    /// Seconds of dash left. DashNow lowers it each physics step except while jumping, and
    /// collisions and the wall-top check overwrite it to lengthen, shorten or end the dash.
    /// </summary>
    float dashTimeRemaining;

    Vector3 travelDirection;
    public LayerMask wallLayers;

    Vector3 m_GroundNormal;

    public bool dashing;
    public bool climbing;
    public bool jumping;

    /// <summary>
    /// Angles in degrees from straight ahead: a contact within maxAngleDeviation starts a scramble,
    /// and one past it but under maxStopAngle ends the dash.
    /// </summary>
    public float maxAngleDeviation;
    public float maxStopAngle;

    float climbTime;

    public Rigidbody myRigidbody;

    public float dismountHeightModifier;
    public float dismountSpeedModifier;



    protected override void Start()
    {
        base.Start();
        dashCooldownTimer = 0;
        if (myRigidbody == null)
        {
            myRigidbody = GetComponent<Rigidbody>();
        }
        if (myCharacter == null)
        {
            myCharacter = GetComponent<PlayerCharacter>();
        }

        dashing = false;
        climbing = false;
        jumping = false;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void UseAbility()
    {
        if (debug)
        {
            Debug.Log("Attempt a dash");
        }
        if (dashing == false && Time.time > dashCooldownTimer)
        {
            if (minimumDashSpace <= 0)
            {
                minimumDashSpace = 1;
            }

            if (IsClear(minimumDashSpace))
            {
                StartCoroutine(DashNow());
            }
        }
    }

    public bool IsClear(float distance) //Check if there's a wall in front of the player and check distance to it
    {
        bool clear = true;

        RaycastHit hit = new RaycastHit();

        // A solid hit blocks the dash. A trigger hit is cast again from the same origin with the
        // distance reduced by the hit distance, so a 3-unit check that meets a trigger at 1
        // repeats with 2.
        if (Physics.Raycast(transform.position + (Vector3.up * 0.5f), transform.TransformDirection(Vector3.forward), out hit, distance))
        {
            if (hit.collider.isTrigger)
            {
                clear = IsClear(distance - hit.distance);
            }
            else
            {
                clear = false;
            }
        }

        return clear;
    }

    IEnumerator DashNow()
    {
        dashing = true;

        // The same ability and control types are handed back to EnablePlayerControls once the loop
        // ends.
        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);

        dashTimeRemaining = dashDuration;

        float dashRate = dashDistance / dashDuration;

        travelDirection = Vector3.forward;
        climbing = false;
        jumping = false;
        // For example, 6 units over 0.5 s gives a rate of 12 units per second, and a scramble
        // distance of 2 gives climbTime 2/6*0.5 ≈ 0.167 s, the time to rise 2 units at that rate.
        climbTime = ((scrambleUpDistance / dashDistance) * dashDuration);
        while (dashTimeRemaining > 0)
        {
            if (debug)
            {
                Debug.Log("dashing " + (dashRate * Time.fixedDeltaTime) + "m per second");
                Debug.DrawRay(transform.transform.position, transform.TransformDirection(travelDirection), Color.red);
            }
            
            // The timer is frozen while jumping, so a jump lasts until OnCollisionEnter zeroes it
            // on the next contact.
            if (jumping == false)
            {
                dashTimeRemaining = dashTimeRemaining - Time.fixedDeltaTime;
            }


            // The move is in local space, so forward and up follow the current rotation, which
            // scrambling turns to face the wall.
            transform.Translate(travelDirection * dashRate * Time.fixedDeltaTime, Space.Self);
            if (climbing == true)
            {
                RaycastHit climbingHit = new RaycastHit();
                Ray ray = new Ray(transform.position, transform.TransformDirection(Vector3.forward));
                Debug.DrawRay(ray.origin, ray.direction, Color.green);

                // Pulling back on the vertical axis while scrambling turns the player upright and
                // away from the wall, restores gravity and jumps off with the dismount modifiers.
                if (Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical") < 0)
                {
                    transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
                    transform.Rotate(Vector3.up, 180);
                    if (myRigidbody != null)
                    {
                        myRigidbody.useGravity = true;
                    }
                    dashRate = Jump(dismountHeightModifier, dismountSpeedModifier);
                    if (debug)
                    {
                        Debug.Log("New Dash Rate: " + dashRate);
                    }
                }
                else if (!Physics.Raycast(ray, out climbingHit, 1, wallLayers))    //Check that we're not currently facing a wall still
                {
                    travelDirection = Vector3.forward;
                    dashTimeRemaining = 0;
                    transform.Translate(travelDirection * (myCharacter.p_Capsule.radius * 2), Space.Self);
                    climbing = false;
                    if (debug)
                    {
                        Debug.Log("Time Remaining: " + dashTimeRemaining);
                    }
                }
                else
                {
                    if (climbingHit.normal * -1 != transform.forward)
                    {
                        transform.rotation = Quaternion.LookRotation(climbingHit.normal * -1, Vector3.up);
                    }
                }
            }

            else if (jumping == false)
            {
                // A normal dash that runs off an edge becomes a jump at jumpSpeed.
                myCharacter.CheckGroundStatus();
                if (myCharacter.m_IsGrounded == false)
                {
                    dashRate = Jump();
                }
            }

            // Each step waits for the physics update, which matches the fixedDeltaTime used for
            // the timer and the move.
            yield return new WaitForFixedUpdate();
        }

        if (myRigidbody != null)
        {
            myRigidbody.useGravity = true;
        }


        dashing = false;
        dashCooldownTimer = Time.time + dashCooldownTime;

        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0); //Reset the player's angle so you don't end up upside down as you move around

        Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement, ControlManager.ControlType.Interaction, ControlManager.ControlType.Mobility);
    }

    /// <summary>
    /// Applies an instant upward velocity change along the player's own up axis, ignoring mass, and
    /// enters the jumping state; the caller takes jumpSpeed times speedModifier as the new dash
    /// rate.
    /// </summary>
    public float Jump(float heightModifier = 1, float speedModifier = 1)
    {
        climbing = false;
        myRigidbody.AddRelativeForce(Vector3.up * jumpPower * heightModifier, ForceMode.VelocityChange);
        travelDirection = Vector3.forward;
        jumping = true;
        return jumpSpeed * speedModifier;
    }

    public void OnCollisionEnter(Collision c)
    {
        if (dashing == true)
        {
            // The contact normal in local space, reversed so it points from the player into the
            // surface; its angle from forward decides the outcome.
            Vector3 localHit = transform.InverseTransformDirection(c.contacts[0].normal)*-1;
            if (debug)
            {
                Debug.Log("Collision: " + localHit.ToString() + ", " + Vector3.Angle(localHit, Vector3.forward).ToString());
            }

            if (jumping == true)
            {
                dashTimeRemaining = 0;
            }
            else
            {
                if (Vector3.Angle(localHit, Vector3.forward) <= maxAngleDeviation)
                {
                    if (debug)
                    {
                        Debug.DrawRay(c.contacts[0].point, c.contacts[0].normal, Color.blue);
                    }

                    travelDirection = Vector3.up;
                    transform.rotation = Quaternion.LookRotation(c.contacts[0].normal * -1, Vector3.up);

                    if (climbing == false)
                    {
                        if (debug)
                        {
                            Debug.Log("Scramble! " + scrambleUpDistance + "*" + wallHeightFactor.Evaluate(dashTimeRemaining / dashDuration) + " over " + climbTime + "s");
                        }
                        // Scramble length scales with how much of the dash was left. For example,
                        // climbTime 0.167 s, half the dash remaining and a curve value of 0.6 give
                        // 0.1 s, rising 1.2 units at 12 units per second. Only the first contact
                        // of a scramble sets this.
                        dashTimeRemaining = climbTime * wallHeightFactor.Evaluate(dashTimeRemaining / dashDuration);

                        if (myRigidbody != null)
                        {
                            myRigidbody.useGravity = false;
                        }
                    }

                    climbing = true;
                }
                else
                {
                    // Contacts outside this angle are glancing, so the dash continues.
                    if (Vector3.Angle(localHit, Vector3.forward) < maxStopAngle)
                    {
                        dashTimeRemaining = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the same wall-ahead check as the scrambling branch of DashNow, but on losing the wall
    /// it sets the remaining time from the dash distance, duration, capsule diameter and
    /// fixedDeltaTime instead of ending the dash.
    /// </summary>
    void Climb()
    {
        RaycastHit climbingHit = new RaycastHit();
        Ray ray = new Ray(transform.position, transform.TransformDirection(Vector3.forward));
        Debug.DrawRay(ray.origin, ray.direction, Color.green);

        if (!Physics.Raycast(ray, out climbingHit, 1, wallLayers))    //Check that we're not currently facing a wall still
        {
            travelDirection = Vector3.forward;
            dashTimeRemaining = (((dashDistance * Time.fixedDeltaTime) / dashDuration) * (myCharacter.p_Capsule.radius * 2)) * Time.fixedDeltaTime;
            climbing = false;
            if (debug)
            {
                Debug.Log("Time Remaining: " + dashTimeRemaining);
            }
        }
    }

}
