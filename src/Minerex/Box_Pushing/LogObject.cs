/*
 * Gives a pushable log feedback on collision: every contact emits one particle at the log's
 * position. If the log moves fast enough, it also plays one 3D sound picked by what it hit: a rat,
 * another log or anything else.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class LogObject : MonoBehaviour
{

    public Rigidbody myRigidbody;

    public ParticleSystem myPS;
    public float minCollisionVelocity;

    [SoundGroup]
    public string hitLogSound;

    [SoundGroup]
    public string hitRatSound;

    [SoundGroup]
    public string hitOtherSound;

    /// <summary>
    /// Reused for every emit; only its position is overridden, so the other particle properties
    /// come from the system.
    /// </summary>
    private ParticleSystem.EmitParams myParams;

    // Use this for initialization
    public void Start()
    {
        if (myPS != null)
        {
            myParams = new ParticleSystem.EmitParams();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (myPS != null)
        {
            myParams.position = transform.position;
            myPS.Emit(myParams, 1);
        }

        // Compares squared speed, so a minCollisionVelocity of 4 needs a speed above 2.
        if (myRigidbody.velocity.sqrMagnitude > minCollisionVelocity)
        {
            // When hitRatSound is empty, AI-tagged objects fall through to the log and other
            // checks. When it is set, an AI-tagged object without Rat_AI plays no sound at all.
            if (collision.gameObject.tag == "AI" && hitRatSound != "")
            {
                if ((collision.gameObject.GetComponent(typeof(Rat_AI)) as Rat_AI) != null)
                {
                    MasterAudio.PlaySound3DAtTransformAndForget(hitRatSound, transform);
                    return;
                }
            }
            else if (collision.gameObject.GetComponent(typeof(LogObject)) != null && hitLogSound != "")
            {
                MasterAudio.PlaySound3DAtTransformAndForget(hitLogSound, transform);
                return;
            }
            else if (hitOtherSound != "")
            {
                MasterAudio.PlaySound3DAtTransformAndForget(hitOtherSound, transform);
            }
        }
    }
}
