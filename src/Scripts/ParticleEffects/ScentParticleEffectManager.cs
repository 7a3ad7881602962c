/*
 * Acts as the scene-wide entry point that routes scent particle requests to a pool chosen by scent
 * note type. Callers receive the id handed out by the chosen ScentInstanceManager. They later pass
 * that id with the note type to stop the effect, or the id alone to retype it, which is sent to
 * every pool. The instance is found or created on first access, and initialized lets callers check
 * for it without creating one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScentParticleEffectManager : MonoBehaviour
{
     /// <summary>
     /// Lookup returns the first pool with a matching note type, so a later pool with the same type
     /// is never used.
     /// </summary>
     public List<ScentInstanceManager> baseScentPools;
     public bool testSpawn;
     public ScentManager.ScentNoteType testParticleEffect;

     private static ScentParticleEffectManager s_Instance;
	

	public void OnDestroy()
     {
          // Clears the static reference only if it points at this object, so destroying a
          // duplicate leaves the live instance in place.
          if(s_Instance == this) s_Instance = null;
     }

     /// <summary>
     /// Resolves the cached instance first, then any manager in the scene, then a new GameObject
     /// carrying this component, so it never returns null. A newly created manager has an empty
     /// pool list, so all its spawns return 0.
     /// </summary>
     public static ScentParticleEffectManager instance
     {
          get
          {
               if(s_Instance == null)
               {
                    s_Instance = FindObjectOfType(typeof(ScentParticleEffectManager)) as ScentParticleEffectManager;
               }

               if(s_Instance == null)
               {
                    GameObject obj = new GameObject("SceneParticleEffectManager");
                    s_Instance = obj.AddComponent(typeof(ScentParticleEffectManager)) as ScentParticleEffectManager;
               }
               return s_Instance;
          }
     }

     /// <summary>
     /// Unlike instance, reading this never finds or creates a manager.
     /// </summary>
     public static bool initialized
     {
          get
          {
               return s_Instance != null;
          }
     }

     public void Awake()
     {
          // A second manager destroys its own GameObject. The check below then leaves s_Instance
          // pointing at the first manager.
          if(s_Instance != null && s_Instance != this)
          {
               Object.Destroy(this.gameObject);
          }
     
          if(s_Instance == null)
          {
               s_Instance = this;
          }

          if(baseScentPools == null)
          {
               baseScentPools = new List<ScentInstanceManager>();
          }
     }
     public ScentInstanceManager ParseSystemFromEnum(ScentManager.ScentNoteType myType)
     {
          foreach(ScentInstanceManager data in baseScentPools)
          {
               if(data.myScentType == myType)
               {
                    return data;
               }
          }

          return null;
     }

     public void Update()
     {
          if(testSpawn)
          {
               // Clearing the flag first means each toggle gives one spawn: lifetime 10 s at rate
               // 3, so one particle every 1/3 s from this transform.
               testSpawn = false;
               SpawnParticleEffect(testParticleEffect, this.transform, 10f, 3f);
          }
     }

     /// <summary>
     /// Returns the pool's id for the new emitter, or 0 when no pool has this note type. The two
     /// float values go to the pool's rate-based AddNewPoolPoint.
     /// </summary>
     public int SpawnParticleEffect(ScentManager.ScentNoteType myType, Transform myEmitter, float myLifetime, float mySpawnRate)
     {
          ScentInstanceManager pooledSystem = ParseSystemFromEnum(myType);

          if(pooledSystem != null)
          {
               return pooledSystem.AddNewPoolPoint(myEmitter, myLifetime, mySpawnRate);
          }

          return 0;
     }
	
     public int SpawnParticleEffect(ScentManager.ScentNoteType myType, Transform myEmitter, float myLifetime, float mySpawnRate, ScentManager.ScentObjectType myScentType)
     {
          ScentInstanceManager pooledSystem = ParseSystemFromEnum(myType);

          if(pooledSystem != null)
          {
               return pooledSystem.AddNewPoolPoint(myEmitter, myLifetime, mySpawnRate, myScentType);
          }

          return 0;
     }

     /// <summary>
     /// Lifetime and spawn interval come from the constant values in main and emission, read by the
     /// pool.
     /// </summary>
     public int SpawnParticleEffect(ScentManager.ScentNoteType myType, Transform myEmitter, ParticleSystem.MainModule main, ParticleSystem.EmissionModule emission, ParticleSystem.TrailModule trail, ScentManager.ScentObjectType myScentType)
     {
          ScentInstanceManager pooledSystem = ParseSystemFromEnum(myType);

          if(pooledSystem != null)
          {
               return pooledSystem.AddNewPoolPoint(myEmitter, main, emission, myScentType);
          }

          return 0;
     }

     public int SpawnParticleEffect(ScentManager.ScentNoteType myType, Transform myEmitter, ParticleSystem.MainModule main, ParticleSystem.EmissionModule emission, ParticleSystem.TrailModule trail)
     {
          return SpawnParticleEffect(myType, myEmitter, main, emission, trail, ScentManager.ScentObjectType.Unknown);
     }

     public int SpawnParticleEffect(ScentManager.ScentNoteType myType, Transform myEmitter, ParticleSystem.MainModule main, ParticleSystem.EmissionModule emission, ScentManager.ScentObjectType myScentType)
     {
          ScentInstanceManager pooledSystem = ParseSystemFromEnum(myType);

          if(pooledSystem != null)
          {
               return pooledSystem.AddNewPoolPoint(myEmitter, main, emission, myScentType);
          }

          return 0;
     }

     public int SpawnParticleEffect(ScentManager.ScentNoteType myType, Transform myEmitter, ParticleSystem.MainModule main, ParticleSystem.EmissionModule emission)
     {
          return SpawnParticleEffect(myType, myEmitter, main, emission, ScentManager.ScentObjectType.Unknown);
     }

     /// <summary>
     /// Needs the note type the effect was spawned with, since only that pool is searched for the
     /// id.
     /// </summary>
     public void StopPersistantParticleEffect(ScentManager.ScentNoteType myType, int id)
     {
          ScentInstanceManager pooledSystem = ParseSystemFromEnum(myType);
          
          if(pooledSystem != null)
          {
               pooledSystem.StopEffect(id);
          }
     }

     /// <summary>
     /// The id alone does not say which pool holds the effect, so every non-null pool is asked, and
     /// only a pool holding that id changes.
     /// </summary>
     public void UpdateScentObjectType(int id, ScentManager.ScentObjectType newType)
     {
          if(baseScentPools != null)
          {
               foreach(ScentInstanceManager data in baseScentPools)
               {
                    if(data != null)
                    {
                         data.UpdateScentObjectType(id, newType);
                    }
               }
          }
     }

}
