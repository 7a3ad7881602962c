/*
 * Makes a rigidbody float and drift once it is inside one or more FloatingArea triggers and below
 * their averaged surface height. Trigger enter and exit keep the set of overlapping areas and
 * recompute the averaged height, push direction and speed. Update either pushes the body along
 * that direction each frame or waits for it to drop below the surface. Starting to float enables
 * the FloatingPhysicSystem at that height, eases drag up, disables the interaction colliders and
 * starts a timer after which the object sinks and is deactivated. Leaving the last area reverses
 * these steps, and ResetFloating returns the object to a still, non-floating state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class FloatingObject : MonoBehaviour
{
    public bool debug;

    [Header("Component References")]
    public Rigidbody myRigidbody;
    public FloatingPhysicSystem myFloatingPhysicSystem;
    public List<Collider> myInteractionColliders;

    [Header("Floating Variables")]
    public float dragOutOfWater = 0.1f;
    public float dragInWater = 1.0f;
    public float angularDragOutOfWater = 0.1f;
    public float angularDragInWater = 1.0f;
    public float dragLerpTime = 1.0f;
    /// <summary>
    /// With the defaults, after 15 seconds afloat the water level drops by about sinkSpeed times
    /// sinkTime, 2 × 6 = 12 units, before the object is deactivated.
    /// </summary>
    public float timeTillSink = 15.0f;
    public float sinkTime = 6.0f;
    public float sinkSpeed = 2.0f;

    [SoundGroup]
    public string splashSound;

    /// <summary>
    /// floatHeight, floatVector and floatSpeed hold the averages from UpdateFloatInfo. floating
    /// records whether StartFloating has run.
    /// </summary>
    protected bool floating;
    protected float floatHeight;
    protected Vector3 floatVector;
    protected float floatSpeed = 1.0f;

    private List<FloatingArea> currentFloatingAreas;

    /// <summary>
    /// Handle to the running SinkingProcess, so restarting or stopping it does not leave two timers
    /// running.
    /// </summary>
    protected Coroutine sinkCoroutine;

    // Use this for initialization
    protected virtual void Start()
    {
        //if the rigidbody variable is uninitialized, setup component references
        if(myRigidbody == null)
        {
            myRigidbody = GetComponent(typeof(Rigidbody)) as Rigidbody;
        }
        if(myFloatingPhysicSystem == null)
        {
            myFloatingPhysicSystem = GetComponent(typeof(FloatingPhysicSystem)) as FloatingPhysicSystem;
        }
        if (myFloatingPhysicSystem != null)
        {
            // The buoyancy component stays off until the object actually reaches water.
            myFloatingPhysicSystem.enabled = false;
        }
        
        currentFloatingAreas = new List<FloatingArea>();
    }
    
    // Update is called once per frame
    protected virtual void Update()
    {        
        //if we're floating, apply a forward force
        if(floating)
        {
            if(myRigidbody != null)
            {
                // Acceleration mode ignores mass, so every object drifts at the same rate for a
                // given area speed.
                myRigidbody.AddForce(floatVector * floatSpeed, ForceMode.Acceleration);
            }
        }
        //otherwise, check if we're below the water level
        else
        {
            // Entering an area does not start floating by itself. The object must also be below
            // the averaged surface, so something dropped from above starts floating only when it
            // reaches the water.
            if(currentFloatingAreas.Count > 0 && transform.position.y < floatHeight)
            {
                StartFloating();
            }
        }
    }
    
    protected virtual void OnTriggerEnter(Collider other)
    {
        if(debug) { Debug.Log ("FloatingObject.OnTriggerEnter(" + other.name + ")"); }
        //if this is a float volume
        FloatingArea area = other.GetComponent(typeof(FloatingArea)) as FloatingArea;
        // Repeated enters from the same area are ignored, so each area counts once in the
        // averages.
        if(area != null && !currentFloatingAreas.Contains(area))
        {
            currentFloatingAreas.Add(area);
            
            UpdateFloatInfo();
        }
    }
    
    protected virtual void OnTriggerExit(Collider other)
    {
        if(debug) { Debug.Log ("FloatingObject.OnTriggerExit(" + other.name + ")"); }
        //if this is a float volume
        FloatingArea area = other.GetComponent(typeof(FloatingArea)) as FloatingArea;
        if(area != null && currentFloatingAreas.Contains(area))
        {
            currentFloatingAreas.Remove(area);
            // Floating stops only when no areas remain. Otherwise the remaining areas are averaged
            // again.
            if(currentFloatingAreas.Count < 1)
            {
                StopFloating();
            }
            
            UpdateFloatInfo();
        }
    }
    
    protected virtual void StartFloating()
    {
        if (debug) { Debug.Log("FloatingObject.StartFloating()"); }

        //if the water physics script is active
        if (myFloatingPhysicSystem != null)
        {
            // Everything here depends on the physics system, so an object without one never
            // floats.
            if (!string.IsNullOrEmpty(splashSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(splashSound, transform);
            }

            floating = true;
            myFloatingPhysicSystem.waterLevel = floatHeight;            
            myFloatingPhysicSystem.enabled = true;
            
            //if the rigidbody is valid, increase the drag to move more slowly
            if (myRigidbody != null)
            {
                StartCoroutine(LerpDrag(dragInWater, angularDragInWater, dragLerpTime));
            }

            // Each start restarts the sink timer from zero.
            StartSinkingProcess();

            // A floating object cannot be interacted with. DisableInteraction also removes each
            // Interactable from the player's interact list.
            DisableInteraction();
        }
    }
    
    protected virtual void StopFloating()
    {
        if (debug) { Debug.Log("FloatingObject.StopFloating()"); }

        //if the water physics script is active
        if (myFloatingPhysicSystem != null)
        {
            floating = false;
            myFloatingPhysicSystem.waterLevel = 0;            
            myFloatingPhysicSystem.enabled = false;
            
            //if the rigidbody is valid, decrease the drag to move normally
            if (myRigidbody != null)
            {
                StartCoroutine(LerpDrag(dragOutOfWater, angularDragOutOfWater, dragLerpTime));
            }

            StopSinkingProcess();

            EnableInteraction();
        }
    }

    public virtual void ResetFloating()
    {
        StopFloating();

        // With floatSpeed at 0, Update applies no push until new areas are entered.
        floatHeight = 0;
        floatVector = Vector3.zero;
        floatSpeed = 0;

        currentFloatingAreas.Clear();

        if (myRigidbody != null)
        {
            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
            myRigidbody.drag = dragOutOfWater;
            myRigidbody.angularDrag = angularDragOutOfWater;
            // The current constraints are captured as the coroutine argument before FreezeAll is
            // applied, and they are restored 0.1 s later, so the body holds still for that moment
            // after its velocities are cleared.
            StartCoroutine(SetRigidbodyConstraintsAfterDelay(myRigidbody.constraints, 0.1f));
            myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }
    }
    
    protected IEnumerator SetRigidbodyConstraintsAfterDelay(RigidbodyConstraints constraints, float delay)
    {
        // A scaled-time wait, so the restore is held back while the game is paused.
        yield return new WaitForSeconds(delay);

        if (myRigidbody != null)
        {
            myRigidbody.constraints = constraints;
        }
    }

    protected IEnumerator LerpDrag(float newDrag, float newAngularDrag, float time)
    {
        if (myRigidbody != null)
        {
            float startDrag = myRigidbody.drag;
            float startAngularDrag = myRigidbody.angularDrag;
            float timePassed = 0;
            float lerpValue = 0;

            // For example, with time 1 and 0.5 s elapsed, lerpValue is 0.5 and drag sits midway
            // between start and target. timePassed is clamped so the last step lands exactly on 1.
            // A time of 0 or less skips the loop.
            while (timePassed < time)
            {
                //change things in fixedupdate.
                yield return new WaitForFixedUpdate();

                timePassed += Time.deltaTime;

                if (timePassed > time)
                {
                    timePassed = time;
                }

                lerpValue = timePassed / time;
                myRigidbody.drag = Mathf.Lerp(startDrag, newDrag, lerpValue);
                myRigidbody.angularDrag = Mathf.Lerp(startAngularDrag, newAngularDrag, lerpValue);
            }

            myRigidbody.angularDrag = newAngularDrag;
        }
    }

    protected virtual void UpdateFloatInfo()
    {
        //what are the values for our current float areas?
        float height = 0.0f, speed = 0.0f;
        Vector3 vector = Vector3.zero;
        
        // For example, areas at y 2 and 4, each with heightOffset 0.5, forwards (0,0,1) and
        // (1,0,0), and speeds 1 and 3, give floatHeight 3.5, floatVector of about (0.71, 0, 0.71)
        // and floatSpeed 2. With no areas the previous values are kept.
        if(currentFloatingAreas.Count > 0)
        {
            foreach(FloatingArea area in currentFloatingAreas)
            {
                height += area.transform.position.y + area.heightOffset;
                vector += area.transform.forward;
                speed += area.speed;
            }
            
            floatHeight = height / currentFloatingAreas.Count;
            //flatten the vector to ignore incline
            vector.y = 0;

            // Area forwards that cancel out sum to zero, which stays zero when normalized, so no
            // push is applied.
            floatVector = vector.normalized;
            floatSpeed = speed / currentFloatingAreas.Count;
        }
    }

    protected void StartSinkingProcess()
    {
        if (sinkCoroutine != null)
        {
            StopCoroutine(sinkCoroutine);
        }
        sinkCoroutine = StartCoroutine(SinkingProcess());
    }

    protected void StopSinkingProcess()
    {
        if (sinkCoroutine != null)
        {
            StopCoroutine(sinkCoroutine);
            sinkCoroutine = null;
        }
    }

    protected IEnumerator SinkingProcess()
    {
        if (myFloatingPhysicSystem != null)
        {
            if (debug) { Debug.Log("Waiting to sink.", this); }
            // Scaled time, so the countdown pauses with the game.
            yield return new WaitForSeconds(timeTillSink);

            //sink this object over time
            if (debug) { Debug.Log("Sinking.", this); }
            for (float timer = 0; timer < sinkTime; timer += Time.deltaTime)
            {
                yield return new WaitForEndOfFrame();

                // Each step lowers the surface level the buoyancy system uses, taking the object
                // down with it.
                myFloatingPhysicSystem.waterLevel -= sinkSpeed * Time.deltaTime;
            }
            if (debug) { Debug.Log("Done sinking.", this); }
            this.gameObject.SetActive(false);
            sinkCoroutine = null;
        }
    }

    protected void EnableInteraction()
    {
        if (myInteractionColliders != null)
        {
            foreach (Collider col in myInteractionColliders)
            {
                col.enabled = true;
            }
        }
    }

    protected void DisableInteraction()
    {
        if (myInteractionColliders != null)
        {
            Interactable temp = null;
            foreach (Collider col in myInteractionColliders)
            {
                temp = col.GetComponent<Interactable>();
                // Each Interactable on these colliders is removed from the player's interact list
                // before its collider is switched off.
                if (temp != null && temp.playerInteract != null)
                {
                    temp.playerInteract.RemoveInteractable(temp);
                }
                col.enabled = false;
            }
        }
    }
}
