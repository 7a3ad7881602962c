/*
 * Emits particles at a list of world positions every LateUpdate, moving this object to each
 * position in turn and emitting from one ParticleSystem. Start caches the main and emission
 * modules and copies the system's burst definitions. EmitMe then emits either a set of bursts or a
 * single particle at each position, tinting the first position with firstColorOverride.
 * PlaceWaypoint, RemoveWaypoint and ShutDown edit the list, and PauseUnpause pauses or resumes the
 * system.
 */
using System.Collections.Generic;
using UnityEngine;


// This is a first step toward making the refugees aggregate around an interaction without having all the vor's and robo's touching it
public class WSI_RefugeeWaypoint : MonoBehaviour
{
    public ParticleSystem myParticleSystem;
    public List<Vector3> targetPositions;
    public Color firstColorOverride;
    public Camera myRenderCamera;

    /// <summary>
    /// Unity module structs are handles onto the system, so writing startColor through main changes
    /// the live ParticleSystem.
    /// </summary>
    public ParticleSystem.MainModule main;
    public ParticleSystem.EmissionModule emission;
    public ParticleSystem.Burst[] bursts;
    public bool usingBursts;

    Color normalColor;

    public void OnEnable()
    {

    }
    public void OnDisable()
    {

    }

    public virtual void Start()
    {
        if(myRenderCamera == null)
        {
            myRenderCamera = Camera.main;
        }

        main = myParticleSystem.main;
        emission = myParticleSystem.emission;

        bool wasEnabled = emission.enabled; //  Gather the current enabled state out after pulling bursts
        emission.enabled = true;            //  make sure it's on to pull bursts
        bursts = new ParticleSystem.Burst[emission.burstCount];
        emission.GetBursts(bursts);    //  Copy the bursts
        emission.enabled = wasEnabled;  //  revert to pre-bursting state
        // Stays false after Start, so EmitMe emits one particle per waypoint unless something sets
        // it.
        usingBursts = false;

    }

    /// <summary>
    /// Resuming plays the system only when particles are alive; pausing always pauses.
    /// </summary>
    public virtual void PauseUnpause(bool TimeGoesNow)
    {
        if (TimeGoesNow)
        {
            if (myParticleSystem.particleCount > 0)
            {
                myParticleSystem.Play();
            }
        }
        else
        {
            myParticleSystem.Pause();
        }
    }

    /// <summary>
    /// Runs every frame while waypoints exist and leaves this object at the last waypoint. For
    /// example, with two waypoints and no bursts, each frame emits one tinted particle at the first
    /// and one normal particle at the second.
    /// </summary>
    public virtual void EmitMe()
    {
        // Only the single color of the start-color gradient is captured, and it is read again on
        // each call.
        normalColor = main.startColor.color;
        for (int i = 0; i < targetPositions.Count; i++)
        {
            if (myParticleSystem != null)
            {
                transform.position = targetPositions[i];
                if(i == 0)  //  First waypoint is colored on the spot
                {
                    main.startColor = firstColorOverride;
                }
                if (usingBursts)
                {
                    for (int j = 0; j < bursts.Length; j++)
                    {
                        // The int overload of Random.Range excludes its maximum, so a burst with
                        // min 2 and max 5 emits 2, 3 or 4 particles.
                        myParticleSystem.Emit(Random.Range(bursts[j].minCount, bursts[j].maxCount));
                    }
                }
                else
                {
                    myParticleSystem.Emit(1);
                }
                if (i == 0)
                {
                    main.startColor = normalColor;   //  Color everything after to reset color of next waypoint
                }
            }
        }
    }

    /// <summary>
    /// Removes only the first match; Vector3 == treats positions within a tiny distance as equal.
    /// </summary>
    public void RemoveWaypoint(Vector3 positionToStopAt)
    {
        for (int i = 0; i < targetPositions.Count; i++)
        {
            if (targetPositions[i] == positionToStopAt)
            {
                targetPositions.RemoveAt(i);
                return;
            }
        }
    }

    public virtual void PlaceWaypoint(Vector3 newPosition)
    {
        targetPositions.Add(newPosition);
    }
    /// <summary>
    /// Forwards with an identity rotation.
    /// </summary>
    public virtual void PlaceWaypoint(Vector3 newPosition, float newSize)
    {
        PlaceWaypoint(newPosition, newSize, Quaternion.identity);
    }

    public virtual void PlaceWaypoint(Vector3 newPosition, float newSize, Quaternion newRotation)
    {
        targetPositions.Add(newPosition);
    }


    public virtual void LateUpdate()
    {
        if(targetPositions.Count > 0)
        {
            EmitMe();
            EnsureRender();
        }
    }

    /// <summary>
    /// Replaces the list with a new empty one, so LateUpdate stops emitting from the next frame.
    /// </summary>
    public void ShutDown()
    {
        targetPositions = new List<Vector3>();
    }

    public void EnsureRender()
    {
    }


}
