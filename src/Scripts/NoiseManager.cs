/*
 * Single broadcast point for noises. MakeNoiseAt forwards a position, volume and type to every
 * subscriber of the static noiseMadeAt event; the two-argument form uses NoiseType.Generic. With
 * debug on, each call is logged, and the two-argument form logs twice because it forwards to the
 * three-argument one.
 */
using UnityEngine;

public class NoiseManager : Singleton<NoiseManager>
{
    public bool debug;
    public enum NoiseType { Generic, Player, RatDistraction, Rat, LoudRatDistraction }

    /// <summary>
    /// The constructor is protected, so outside code cannot create instances with new.
    /// </summary>
    protected NoiseManager() { }

    public delegate void NoiseMadeAt(Vector3 position, float volume, NoiseType type);
    public static event NoiseMadeAt noiseMadeAt;

    public void MakeNoiseAt(Vector3 position, float volume)
    {
        if (debug)
        {
            Debug.Log("NoiseManager.MakeNoiseAt(" + position.ToString() + ", " + volume + ")", this);
        }
        MakeNoiseAt(position, volume, NoiseType.Generic);
    }

    public void MakeNoiseAt(Vector3 position, float volume, NoiseType type)
    {
        if (debug)
        {
            Debug.Log("NoiseManager.MakeNoiseAt(" + position.ToString() + ", " + volume + ", " + type.ToString() + ")", this);
        }
        // A noise made with no subscribers is dropped silently.
        if (noiseMadeAt != null)
        {
            noiseMadeAt(position, volume, type);
        }
    }
}
