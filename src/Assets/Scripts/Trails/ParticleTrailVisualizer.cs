/*
 * Turns trail breadcrumbs into particles. While enabled, it listens to TrailManager.newBreadcrumb
 * and emits one particle for each crumb whose trail type matches myTrailType. The particle sits at
 * the crumb location raised by offset. Its lifetime is the system's start-lifetime multiplier
 * scaled by the event's modifier. Each LateUpdate, once TrailManager is initialised, it copies
 * breadcrumbLifetime into the system's start lifetime and rescales living particles to match.
 */
using UnityEngine;

public class ParticleTrailVisualizer : MonoBehaviour
{
    public bool debug;
    public ParticleSystem myParticleSystem;
    /// <summary>
    /// Reused for every emit, so fields not set here keep their previous or default values.
    /// </summary>
    ParticleSystem.EmitParams newParticleParams;
    public float offset;
    public Vector3 rotationOffset;
    public TrailType myTrailType;
    private int particleCount;
    private float newLifetime;
    ParticleSystem.Particle[] myParticles;


    public void OnEnable()
    {
        TrailManager.newBreadcrumb += addNewCrumb;
    }
    public void OnDisable()
    {
        TrailManager.newBreadcrumb -= addNewCrumb;
    }
    public void addNewCrumb(Trail identTrail, Breadcrumb newCrumb, float lifeTimeModifier)
    {
        if(myParticleSystem != null && myTrailType == identTrail.type)
        {
            // For example, a multiplier of 5 and a modifier of 0.5 give a 2.5-second particle.
            newParticleParams.startLifetime = myParticleSystem.main.startLifetimeMultiplier * lifeTimeModifier;
            newParticleParams.position = newCrumb.location + Vector3.up * offset;
            // rotation3D is in Euler degrees, so the crumb direction vector is added as angles.
            newParticleParams.rotation3D = newCrumb.direction + rotationOffset;
            if(debug)
                Debug.Log("New Particle details:\nTrail index: " + identTrail.index + "\nBreadcrumb Index: " + newCrumb.id, this);
            if(debug)
                Debug.Log("--Particle params--\nPosition: " + newParticleParams.position + "\nRotation3D: " + newParticleParams.rotation3D + "\nStart Color: " + newParticleParams.startColor + "\nLifetime: " + newParticleParams.startLifetime);
            myParticleSystem.Emit(newParticleParams, 1);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if(myParticleSystem != null)
        {
            ParticleSystem.EmitParams tempParticleParms = new ParticleSystem.EmitParams();
            // Emits a single 1-second particle placed 200 × offset below this object.
            tempParticleParms.position = transform.position - Vector3.up * offset * 200f;
            tempParticleParms.startLifetime = 1f;
            myParticleSystem.Emit(tempParticleParms, 1);
        }
    }
    public void LateUpdate()
    {
        if(myParticleSystem != null)
        {
            if(TrailManager.instance_Initialised)
            {
                // Only the constant part of startLifetime is compared, so a change is detected
                // just for constant lifetimes.
                if(TrailManager.instance.breadcrumbLifetime != myParticleSystem.main.startLifetime.constant)
                {
                    newLifetime = TrailManager.instance.breadcrumbLifetime;

                    var mainModule = myParticleSystem.main;
                    ParticleSystem.MinMaxCurve startLife = mainModule.startLifetime;
                    startLife.constant = newLifetime;
                    mainModule.startLifetime = startLife;



                    myParticles = new ParticleSystem.Particle[myParticleSystem.particleCount];
                    particleCount = myParticleSystem.GetParticles(myParticles);
                    for(int i = 0; i < myParticleSystem.particleCount; i++)
                    {
                        // Keeps each particle's age. For example, started at 4 s with 1 s left, a
                        // new lifetime of 6 leaves 3 s remaining.
                        myParticles[i].remainingLifetime += newLifetime - myParticles[i].startLifetime;
                        myParticles[i].startLifetime = newLifetime;
                    }
                    myParticleSystem.SetParticles(myParticles, particleCount);



                    
                }
            }
            
        }
    }
}
