/*
 * On activation, calls Play, Pause or Stop on every particle system in the list, chosen by myType.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemFunctionCallActivatable : Activatable
{
    /// <summary>
    /// Selects which ParticleSystem method activation calls.
    /// </summary>
    public enum Type { Play, Pause, Stop };

    public Type myType;
    public List<ParticleSystem> myParticleSystems;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("ParticleSystemFunctionCallActivatable.VirtualActivate()", this);
        }

        foreach (ParticleSystem ps in myParticleSystems)
        {
            // Null entries are skipped; a warning is logged for them only in debug mode.
            if (ps != null)
            {
                switch (myType)
                {
                    case Type.Play:
                        ps.Play();
                        break;
                    case Type.Pause:
                        ps.Pause();
                        break;
                    case Type.Stop:
                        ps.Stop();
                        break;
                }
            }
            else
            {
                if (debug)
                {
                    Debug.LogWarning("ParticleSystemFunctionCallActivatable encountered a null entry in it's ParticleSystem list!", this);
                }
            }
        }
    }
}
