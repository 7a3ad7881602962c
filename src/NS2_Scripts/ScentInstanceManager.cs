/*
 * A serializable per-emitter record of timing, an id and two scent object types. UpdateRandomSeed
 * picks a seed from ScentInstanceManager.seeds through the icon index of the effective type,
 * falling back to the Unknown entry with a warning. ToString writes each field except emitter on
 * its own line for logging.
 */
using UnityEngine;
using UnityEngine.V2.InstancingExample;

[System.Serializable]
public class ParticleEffectData
{
    public Transform emitter;
    public float lifetime;
    public float spawnWaitTime;
    public float nextSpawnTime;
    public int uniqueID;
    public ScentManager.ScentObjectType myObjectType;
    public ScentManager.ScentObjectType myEffectiveObjectType;
    public uint myScentRandomSeed;

    public void UpdateRandomSeed()
    {
        // Only myEffectiveObjectType decides the seed; myObjectType plays no part.
        if(ScentInstanceManager.objectTypeToIconIndex.ContainsKey(myEffectiveObjectType))
        {
            myScentRandomSeed = (uint)ScentInstanceManager.seeds[(int)ScentInstanceManager.objectTypeToIconIndex[myEffectiveObjectType]];
            return;
        }

        // The fallback indexes with Unknown without checking, so Unknown must be present in
        // objectTypeToIconIndex.
        myScentRandomSeed = (uint)ScentInstanceManager.seeds[(int)ScentInstanceManager.objectTypeToIconIndex[ScentManager.ScentObjectType.Unknown]];
        Debug.LogWarning("Object Type missing from icon dictionary: " + myEffectiveObjectType);
    }


    public override string ToString()
    {
        string logData = "";

        logData += string.Format("lifetime:{0}\n", lifetime);
        logData += string.Format("spawnWaitTime:{0}\n", spawnWaitTime);
        logData += string.Format("nextSpawnTime:{0}\n", nextSpawnTime);
        logData += string.Format("uniqueID:{0}\n", uniqueID);
        logData += string.Format("myObjectType:{0}\n", myObjectType);
        logData += string.Format("myEffectiveObjectType:{0}\n", myEffectiveObjectType);
        logData += string.Format("myScentRandomSeed:{0}\n", myScentRandomSeed);

        return logData;
    }
}
