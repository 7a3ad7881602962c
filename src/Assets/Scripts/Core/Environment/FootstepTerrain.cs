/*
 * Defines the surface types, the link from a terrain texture name prefix to a type, and the
 * per-type clip, sound group, volume, speed and lifetime settings that FootStepManager reads.
 */
using UnityEngine;

[System.Serializable]
public enum TerrainTags {Unknown, TypeA, TypeB, TypeC, TypeD, TypeE, TypeF, TypeG, TypeH, TypeI, Terrain};

[System.Serializable]
public class TagStringAssociation
{
    public string tag;
    public TerrainTags terrainTag;
}

[System.Serializable]
public class TagInformationAssociation
{
	public TerrainTags terrainTag;
    public AudioClip[] audio;
    public float normalAudioLevel;
    public float sneakAudioLevel;
    [Tooltip("Fallback if a sound isn't assigned to a specific trail type")]
    public string audioSoundGroup = "[None]";
    [Tooltip("Mouse Soundgroup")]
    public string audioSoundGroupMouse = "[None]";
    [Tooltip("Rat Soundgroup")]
    public string audioSoundGroupRat = "[None]";
    [Tooltip("Scumsnout Soundgroup")]
    public string audioSoundGroupScumsnout = "[None]";
    public float breadcrumbLifeModifier;
    public float sneakBreadcrumbLifeModifier;
    public float playerSpeedModifier;
    public float ratSpeedModifier;
    public float scentLifeModifier;
    public float aiNoiseModifier;

    /// <summary>
    /// These defaults apply to new entries: sneaking breadcrumb life starts at 0, the other
    /// modifiers at 1.
    /// </summary>
    public TagInformationAssociation()
    {
        normalAudioLevel = 0.6f;
        sneakAudioLevel = 0.3f;
        breadcrumbLifeModifier = 1.0f;
        sneakBreadcrumbLifeModifier = 0.0f;
        playerSpeedModifier = 1.0f;
        ratSpeedModifier = 1.0f;
        scentLifeModifier = 1.0f;
        aiNoiseModifier = 1.0f;
    }
}
