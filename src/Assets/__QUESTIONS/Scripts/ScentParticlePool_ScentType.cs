/*
 * Switches this pool's particle trail and icon materials to the ones ScentManager resolves for its
 * scent type at a given scent level.
 */
using UnityEngine;

public class ScentParticlePool_ScentType : MonoBehaviour {

    public ScentManager.ScentNoteType myScentType;

    public ParticleSystem myParticleSystem;

    public void ChangeToScentLevel (int newLevel) {
        // The level first maps the pool's base note type to another note type, and that type's
        // materials are then applied.
        ScentManager.ScentNoteType newType = Singleton<ScentManager>.instance.ResolveScentTypeForScentLevel(myScentType, newLevel);
        ParticleSystemRenderer psr = myParticleSystem.GetComponent(typeof(ParticleSystemRenderer)) as ParticleSystemRenderer;
        psr.trailMaterial = Singleton<ScentManager>.instance.ResolveScentTrailMaterialForScentType(newType);
        psr.material = Singleton<ScentManager>.instance.ResolveScentIconMaterialForScentType(newType);
    }

}
