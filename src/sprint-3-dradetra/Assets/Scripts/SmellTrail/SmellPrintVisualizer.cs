/*
 * Draws smell prints as particles by tracking plain marker transforms and ScentPrint objects.
 * While both rendering and activeMode are true, it emits one particle at each tracked item every
 * spawnWaitTime seconds: red for markers, and the print's particleColor for scent prints. The
 * system's own emission is switched off at Start, so every particle comes from these Emit calls.
 * Adding an item turns rendering on, and rendering turns off once both lists are empty; activeMode
 * is set from Smell.AdjustSmell. Pause events pause and resume the particle system.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmellPrintVisualizer : MonoBehaviour
{
    public ParticleSystem myParticleSystem;
    public List<Transform> prints;
    public List<ScentPrint> scentPrints;
    ParticleSystem.EmitParams baseParams;

    public bool rendering;
    public bool activeMode;

    public Camera myRenderCamera;

    public float nextSpawnTime;
    public float spawnWaitTime;

    public void Start()
    {
        if (myRenderCamera == null)
            myRenderCamera = Camera.main;

        if (myParticleSystem != null)
        {
            // One particle per item per interval: a rate of 10 per second gives 0.1 seconds, while
            // a rate of 0 gives an infinite wait, so nothing is ever emitted.
            spawnWaitTime = 1 / (myParticleSystem.emission.rateOverTime.constant);
            var emi = myParticleSystem.emission;
            emi.enabled = false;
        }
        activeMode = false;
        // Keeps the shape module's offset applied on top of the position that each Emit call sets.
        baseParams.applyShapeToPosition = true;
    }

    public void OnEnable()
    {
        PauseManager.pauseEvent += PauseUnpause;
    }

    public void OnDisable()
    {
        PauseManager.pauseEvent -= PauseUnpause;
    }

    #region Pause/Unpause
    public virtual void PauseUnpause(bool isPaused)
    {
        if (!isPaused)
        {
            myParticleSystem.Play();
        }
        else
        {
            myParticleSystem.Pause();
        }
    }
    #endregion

    public void AddMarker(Transform newMarker)
    {
        prints.RemoveAll(item => item == null);
        prints.Add(newMarker);
        // Starting from idle delays the first emission by one interval; while already rendering,
        // the current schedule is kept.
        if (!rendering)
        {
            nextSpawnTime = Time.time + spawnWaitTime;
        }
        rendering = true;
    }

    public void RemoveMarker(Transform t)
    {
        prints.RemoveAll(item => item == null);
        if (prints.Contains(t))
            prints.Remove(t);

        // Rendering stays on while either list still holds an entry.
        if (prints.Count < 1 && scentPrints.Count < 1)
        {
            rendering = false;
        }
    }

    public void AddScentPrint(ScentPrint sm)
    {
        scentPrints.RemoveAll(item => item == null);
        scentPrints.Add(sm);
        if (!rendering)
        {
            nextSpawnTime = Time.time + spawnWaitTime;
        }
        rendering = true;
    }
    public void RemoveScentPrint(ScentPrint sm)
    {
        scentPrints.RemoveAll(item => item == null);
        if (scentPrints.Contains(sm))
            scentPrints.Remove(sm);

        if (prints.Count < 1 && scentPrints.Count < 1)
        {
            rendering = false;
        }
    }

    public virtual void EmitMe(Transform point)
    {
        baseParams.position = point.position;
        baseParams.startColor = Color.red;
        myParticleSystem.Emit(baseParams, 1);

    }
    public virtual void EmitScentMe(ScentPrint point)
    {
        baseParams.position = point.transform.position;
        baseParams.startColor = point.particleColor;
        myParticleSystem.Emit(baseParams, 1);

    }

    public virtual void LateUpdate()
    {
        if (rendering && activeMode)
        {
            if (nextSpawnTime < Time.time)
            {
                if (prints.Count > 0 || scentPrints.Count > 0)
                {
                    if (prints.Count > 0)
                    {
                        nextSpawnTime = Time.time + spawnWaitTime;
                        // Walks backwards so that RemoveAt on destroyed entries does not skip the
                        // next item.
                        for (int i = prints.Count - 1; i >= 0; i--)
                        {
                            if (prints[i] != null)
                            {
                                EmitMe(prints[i]);
                            }
                            else
                            {
                                prints.RemoveAt(i);
                            }
                        }
                    }
                    if (scentPrints.Count > 0)
                    {
                        nextSpawnTime = Time.time + spawnWaitTime;
                        for (int i = scentPrints.Count - 1; i >= 0; i--)
                        {
                            if (scentPrints[i] != null)
                            {
                                EmitScentMe(scentPrints[i]);
                            }
                            else
                            {
                                scentPrints.RemoveAt(i);
                            }
                        }
                    }
                }
                else
                {
                    rendering = false;
                }
            }
            // Runs every frame while rendering in active mode, not only on frames that emit.
            EnsureRender();
        }
    }

    public void EnsureRender()
    {
        if (myRenderCamera != null)
        {
            // Places the system 2 units beyond the near clip plane, in front of the camera; with a
            // near plane of 0.3 that is 2.3 units ahead.
            myParticleSystem.transform.position = myRenderCamera.transform.TransformPoint(Vector3.forward * (2 + myRenderCamera.nearClipPlane));
        }
    }
}
