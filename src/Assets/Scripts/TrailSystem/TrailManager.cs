using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns all trails keyed by index, relays breadcrumb add and remove events, and decays everything
/// on checkpoint reset.
/// </summary>
public class TrailManager : Singleton<TrailManager>
{
    private int nextIndex;

    public Dictionary<int, Trail> myTrails;

    List<int> trailsToRemove;

    // When set to a non-zero value breadcrumbs will automatically decay after this time..
    public float breadcrumbLifetime;

    public int totalBreadcrumbs;

    public delegate void NewBreadcrumb(Trail trail, Breadcrumb breadcrumb, float lifeTimeModifier);
    public static event NewBreadcrumb newBreadcrumb;

    public delegate void ReleaseAllTrails();
    /// <summary>
    /// Raised first in DecayAllTrails so makers release their trails before the dictionary is
    /// cleared.
    /// </summary>
    public static event ReleaseAllTrails releaseAllTrails;

    public List<ParticleSystem> trailParticleSystems;

    public delegate void RemoveBreadcrumb(Trail trail, Breadcrumb breadcrumb);
    public static event RemoveBreadcrumb removeBreadcrumb;

    protected TrailManager()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        myTrails = new Dictionary<int, Trail>();
    }
    public void OnEnable()
    {
        SaveManager.checkPointReset += SaveManager_checkPointResetStarted;
    }

    private void SaveManager_checkPointResetStarted()
    {
        DecayAllTrails();
    }

    public void OnDisable()
    {
        SaveManager.checkPointReset -= SaveManager_checkPointResetStarted;
    }
    // Start is called before the first frame update
    void Start()
    {
        totalBreadcrumbs = 0;
        trailsToRemove = new List<int>();
    }

    // Update is called once per frame
    void Update()
    {
        // If we have time based decay we need to check each of our breadcrumbs to see if they're old enough to need to be removed.
        if (breadcrumbLifetime > 0)
        {
            // With lifetime 30 at time 100, crumbs created before 70 are removed.
            float decayTime = Time.time - breadcrumbLifetime;

            if(myTrails != null)
            {
                // Check each trail
                foreach(int key in myTrails.Keys)
                {
                    // Check this trail
                    if(myTrails[key].myBreadcrumbs.Count > 0)
                    {
                        // Check each of it's breadcrumbs
                        for(int k = myTrails[key].myBreadcrumbs.Count - 1; k >= 0; k--)
                        {
                            if(myTrails[key].myBreadcrumbs[k].creationTime < decayTime)
                            {
                                if(removeBreadcrumb != null)
                                {
                                    // Listeners are notified before the crumb decays and leaves
                                    // the list.
                                    removeBreadcrumb(myTrails[key], myTrails[key].myBreadcrumbs[k]);
                                }
                                myTrails[key].myBreadcrumbs[k].Decay();
                                // Safe because the loop runs from the end, so removal does not
                                // shift indices not yet visited.
                                myTrails[key].myBreadcrumbs.RemoveAt(k);
                            }
                        }
                    }
                    // Remove any finalized trails that don't have any more breadcrumbs.
                    else if(myTrails[key].IsFinalized())
                    {
                        // Deferred because the dictionary cannot change while its keys are
                        // enumerated. A finalized trail whose crumbs all expire this frame is
                        // dropped on a later frame, once it is seen empty.
                        trailsToRemove.Add(key);
                    }
                }
            }

            // Iterate over our trails to remove list and remove each one.
            foreach(int index in trailsToRemove)
            {
                myTrails.Remove(index);
            }
            trailsToRemove.Clear();
        }
    }

    /*
     * Call from GameObjects with TrailMaker component to create a new trail.
     * Returns the newly created Trail because TrailMaker may need to keep track
     * of that.
     */
    public Trail CreateNewTrail(TrailType newTrailType)
    {
        if (myTrails == null)
        {
            myTrails = new Dictionary<int, Trail>();
        }

        Trail newTrail = new Trail(nextIndex, newTrailType);
        // nextIndex only grows, so keys are not reused even after DecayAllTrails clears the
        // dictionary.
        myTrails.Add(nextIndex, newTrail);
        nextIndex++;

        return newTrail;
    }

    public void PublicNewBreadcrumb(Trail trail, Breadcrumb breadcrumb, float lifeTimeModifier)
    {
        if (newBreadcrumb != null)
        {
            newBreadcrumb(trail, breadcrumb, lifeTimeModifier);
        }
    }
    public void DecayAllTrails()
    {
        if (releaseAllTrails != null)
        {
            releaseAllTrails();
        }

        foreach (int key in myTrails.Keys)
        {
            myTrails[key].Decay();
        }

        myTrails.Clear();

        foreach(ParticleSystem ps in trailParticleSystems)
        {
            ps.Clear();
        }
    }

    [ContextMenu("Print Me")]
    public void PrintMe()
    {
        Debug.Log("Trail Manager: \n" +
            "My Trails Count = " + myTrails.Count + "\n" +
            "Next Index = " + nextIndex, this);

        foreach (int key in myTrails.Keys)
        {
            myTrails[key].PrintMe();
        }

        ParticleSystem.Particle[] particleData = new ParticleSystem.Particle[0];
        foreach (ParticleSystem ps in trailParticleSystems)
        {
            // One buffer is reused across systems and grows only when a system has more particles
            // than it holds.
            if (particleData.Length < ps.particleCount)
            {
                particleData = new ParticleSystem.Particle[ps.particleCount];
            }
            int neededCapacity = ps.GetParticles(particleData);
            Debug.Log("Particle count for system '" + ps.name + "':" + neededCapacity);

            for (int i=0; i<neededCapacity; i++)
            {
                // Debug rays last a single frame.
                Debug.DrawRay(particleData[i].position, Vector3.down, Color.cyan);
            }
        }
    }
}
