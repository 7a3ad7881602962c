/*
 * Registers its own transform as a persistent scent emitter with the scent particle manager on the
 * first Update after being enabled. It keeps the returned id and uses it to retype or stop that
 * emitter.
 */
using UnityEngine;

public class ScentPoolCaller : MonoBehaviour
{
     public ScentManager.ScentObjectType myType;
     public ScentManager.ScentNoteType myBaseScentType;
     public float lifetime;
     public float emitRate;
     public int myId;
     public bool spawned;
     
     private void Update()
     {
          if(!spawned)
          {
               // spawned is set before the call, so a 0 result, meaning no matching pool, is not
               // retried.
               spawned = true;
               myId = ScentParticleEffectManager.instance.SpawnParticleEffect(myBaseScentType, transform, lifetime, emitRate, myType);
          }
     }

     public void UpdateScentObjectType(ScentManager.ScentObjectType newType)
     {
          myType = newType;
          ScentParticleEffectManager.instance.UpdateScentObjectType(myId, newType);
     }

     public void OnDisable()
     {
          // initialized is checked instead of instance, so disabling during teardown does not
          // create a new manager.
          if(spawned && ScentParticleEffectManager.initialized) 
          {
               ScentParticleEffectManager.instance.StopPersistantParticleEffect(myBaseScentType, myId);
          }

          myId = 0;
          // Clearing spawned makes a later re-enable register a fresh emitter.
          spawned = false;
     }

     public void OnDestroy()
     {
          if(ScentParticleEffectManager.initialized) 
          {
               ScentParticleEffectManager.instance.StopPersistantParticleEffect(myBaseScentType, myId);
          }

          myId = 0;
     }
}
