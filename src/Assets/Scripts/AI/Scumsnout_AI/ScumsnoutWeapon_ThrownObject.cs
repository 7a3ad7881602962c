/*
 * Thrown projectile form of the Scumsnout weapon, driven by its rigidbody instead of a collider
 * toggle. Activating it unfreezes the body and starts a deadline of maxTimeEnabled seconds, and
 * deactivating it freezes the body in place. While active, a fast collision with the player
 * reports a rock hit to the AI. A UI marker is pinned near the screen edge, pointing toward the
 * object whenever it is off screen or behind the camera.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ScumsnoutWeapon_ThrownObject : ScumsnoutWeapon
{
    /// <summary>
    /// Compared against squared speed, so the default 9 means the projectile must move faster than
    /// 3 units per second to count as a hit.
    /// </summary>
    public float minResetVelocitySqrd = 9f;
    public float maxTimeEnabled = 5f;

    public Rigidbody myRigidBody;

    public Camera currentCamera;
    public Vector3 screenPos;
    public Vector2 onScreenPos;
    public GameObject uiItem;

    // Start is called before the first frame update
    protected override void Start()
    {
        // Must be assigned before base.Start, which calls SetWeaponActive(false) and so reaches
        // the override below that uses the rigidbody.
        if (myRigidBody == null)
        {
            myRigidBody = GetComponent(typeof(Rigidbody)) as Rigidbody;
        }
        base.Start();

        if (currentCamera == null)
        {
            currentCamera = Camera.main;
        }

        if (uiItem != null)
        {
            uiItem.SetActive(false);
        }
    }

    private void OnDisable()
    {
        if (uiItem != null)
        {
            uiItem.SetActive(false);
        }
    }

    void Update()
    {
        if (active)
        {
            if (uiItem != null)
            {
                screenPos = currentCamera.WorldToScreenPoint(transform.position);
                if (screenPos.z > 0f && screenPos.x >= 0 && screenPos.x <= Screen.width && screenPos.y >= 0 && screenPos.y <= Screen.height)
                {
                    uiItem.SetActive(false);
                }
                else
                {
                    // A point behind the camera projects mirrored, so negating it makes the marker
                    // point toward the object's true side.
                    if (screenPos.z < 0f)
                    {
                        screenPos *= -1;
                    }

                    Vector3 screenCenter = new Vector3(Screen.width, Screen.height, 0) / 2;

                    screenPos -= screenCenter;

                    // For direction angle θ, cos(θ−90°) is sin θ and −sin(θ−90°) is cos θ, so m is
                    // the slope y/x of the centre-to-object line; an offset of (500, 500) gives
                    // angle −45 and m 1.
                    float angle = Mathf.Atan2(screenPos.y, screenPos.x) * Mathf.Rad2Deg - 90f;
                    float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
                    float sin = -Mathf.Sin(angle * Mathf.Deg2Rad);

                    float m = cos / sin;

                    Vector3 screenBounds = screenCenter * 0.9f;

                    // The point goes first on the top or bottom edge of a box 90% of the half
                    // screen, then onto a side edge if it overshoots; at 1920x1080 the bounds are
                    // (864, 486), so slope 1 upward gives (486, 486), which fits and becomes
                    // (1446, 1026) once re-centred.
                    if (cos > 0)
                    {
                        screenPos = new Vector3(screenBounds.y / m, screenBounds.y, 0);
                    }
                    else
                    {
                        screenPos = new Vector3(-screenBounds.y / m, -screenBounds.y, 0);
                    }

                    if (screenPos.x > screenBounds.x)
                    {
                        screenPos = new Vector3(screenBounds.x, screenBounds.x * m, 0);
                    }
                    else if (screenPos.x < -screenBounds.x)
                    {
                        screenPos = new Vector3(-screenBounds.x, -screenBounds.x * m, 0);
                    }

                    screenPos += screenCenter;
                    onScreenPos = screenPos;

                    uiItem.transform.position = onScreenPos;
                    uiItem.SetActive(true);
                }
            }
        }
    }

    public override void SetWeaponActive(bool newState)
    {
        // Does not call the base version, so the collider is left alone; the timed base overload
        // calls this first, then replaces the maxTimeEnabled deadline started here with its own.
        active = newState;
        if (active)
        {
            myRigidBody.constraints = RigidbodyConstraints.None;
            if (timedDisableCoroutine != null)
            {
                StopCoroutine(timedDisableCoroutine);
            }
            timedDisableCoroutine = StartCoroutine(SetWeaponActiveAfterDelay(false, maxTimeEnabled));
        }
        else
        {
            myRigidBody.velocity = Vector3.zero;
            myRigidBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
            if (timedDisableCoroutine != null)
            {
                StopCoroutine(timedDisableCoroutine);
            }
            if (uiItem != null)
            {
                uiItem.SetActive(false);
            }
        }
    }

    protected void OnCollisionEnter(Collision collision)
    {
        if (active)
        {
            if (collision.collider.tag == "Player")
            {
                if (myAI != null)
                {
                    // Hits count only while active and moving fast enough, so a rock resting
                    // against the player does nothing.
                    if (myRigidBody.velocity.sqrMagnitude > minResetVelocitySqrd)
                    {
                        myAI.SendMessage("PlayerHit", DeathManager.PlayerDeathCause.ScumsnoutRock, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
}
