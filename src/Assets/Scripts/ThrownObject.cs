/*
 * An object that is thrown or fired, removes itself, and reports what it hits. It is destroyed
 * half a second after its speed drops low or a checkpoint reset starts. Each physics step it can
 * steer its horizontal velocity toward a slingshot target. On collision it stuns or hits rats and
 * refugees, kills the player, or makes noise, and then reports the contact point and tag to the
 * slingshot manager.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ThrownObject : MonoBehaviour
{
    public Rigidbody myRigidbody;
    public float minCollisionVelocity;
    public int noiseVolume = 10;
    public float ratStunTime = 1f;
    public bool resetsPlayer = true;
    public bool makeNoise;
    /// <summary>
    /// Ensures Destroy is scheduled only once, whether a reset or low speed triggers it first.
    /// </summary>
    bool destroying;
    [SoundGroupAttribute]
    public string collisionSound;
    public SlingshotTarget target;

    /// <summary>
    /// Filled from GetComponent if empty and used for steering; Update and the collision log read
    /// myRigidbody instead, so that field needs its own value.
    /// </summary>
    public Rigidbody myRB;
    private Vector2 horizontalVelocity;
    private Vector2 targetDirection;
    private Vector2 newVelocity;
    protected void OnEnable()
    {
        SaveManager.checkPointResetStarted += CheckpointResetStarted;
        if (myRB == null)
            myRB = GetComponent(typeof(Rigidbody)) as Rigidbody;
        
    }
    protected void OnDisable()
    {
        SaveManager.checkPointResetStarted -= CheckpointResetStarted;
    }

    protected void CheckpointResetStarted()
    {
        if (!destroying)
        {
            destroying = true;
            Destroy(gameObject, 0.5f);
        }
    }

    protected void Update()
    {
        if (!destroying)
        {
            // sqrMagnitude below 2 means a speed under about 1.41 units per second. The check runs
            // from the first frame, so an object spawned slower than that is removed after 0.5 s.
            if(myRigidbody.velocity.sqrMagnitude < 2f)
            {
                destroying = true;
                Destroy(gameObject, 0.5f);
            }
        }
    }

    public void SelfDestructImmediate()
    {
        Destroy(gameObject);
    }

    protected void FixedUpdate()
    {
        if (target != null && target.trackTarget)
        {
            // Only the horizontal direction is turned toward the target on the XZ plane;
            // horizontal speed and vertical velocity are kept. Velocity (3, 2, 4) with the target
            // straight along +x becomes (5, 2, 0).
            targetDirection = new Vector2((target.overrideTransform == null ? target.transform : target.overrideTransform).position.x - transform.position.x, (target.overrideTransform == null ? target.transform : target.overrideTransform).position.z - transform.position.z).normalized;
            horizontalVelocity = new Vector2(myRB.velocity.x, myRB.velocity.z);
            newVelocity = targetDirection * horizontalVelocity.magnitude;
            myRB.velocity = new Vector3(newVelocity.x, myRB.velocity.y, newVelocity.y);
        }
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        Debug.Log("ThrownObject hit something! Collider Name: " + collision.collider.name + " SqrVelocity: " + myRigidbody.velocity.sqrMagnitude, collision.collider);
        // Clearing the target stops steering after the first contact.
        target = null;
            if(collision.gameObject.tag == "AI")
            {
        Debug.Log("ThrownObject hit an AI!");
                Rat_AI ratAI = collision.gameObject.GetComponent(typeof(Rat_AI)) as Rat_AI;
                if(ratAI != null)
                {
                    // A hit on the head collider stuns for ratStunTime and sets an achievement;
                    // hits elsewhere use the GetHit overload without a time.
                    if(collision.collider == ratAI.headCollider)
                    {
                        ratAI.GetHit(this.gameObject, ratStunTime);
                        Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.I_Meant_To_Do_That, true);
                    }
                    else
                    {
                        ratAI.GetHit(this.gameObject);
                    }
                }
            }
            else if (collision.gameObject.tag == "Refugee")
            {
        Debug.Log("ThrownObject hit a Refugee!");
                Refugee_AI refugeeAI = collision.gameObject.GetComponent<Refugee_AI>();
                if (refugeeAI != null)
                {
                    refugeeAI.GetHit(this.gameObject, ratStunTime);
                    Singleton<AchievementManager>.instance.NPCHitWithSlingshot(refugeeAI.AIName);
                }
            
            }
            else if (resetsPlayer && collision.gameObject.tag == "Player")
            {
        Debug.Log("ThrownObject hit the Player!");
            Singleton<DeathManager>.instance.PlayerDeath();
            }
            else if (makeNoise)
            {
                Singleton<NoiseManager>.instance.MakeNoiseAt(transform.position, noiseVolume, NoiseManager.NoiseType.RatDistraction);
            }
        // Runs for every collision after the branches above, using the first contact point.
        Singleton<SlingshotManager>.instance.SlingshotHit(collision.contacts[0].point, collision.gameObject.tag);
    }
}
