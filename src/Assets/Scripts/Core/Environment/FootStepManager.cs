/*
 * Maps ground surfaces to footstep settings and tracks the footstep markers and scent prints
 * placed in the world. A position goes through GetTerrainTagForTerrainAt, which reads the terrain
 * texture at that point, cuts its name at the first underscore and looks the prefix up in
 * tagStringAssociations to get a TerrainTags value. That value then keys the Get...ForTerrainTag
 * methods, which read clips, sound groups, volumes and modifiers from tagAudioClipAssociations
 * through the one-entry cache lastTagRetrieved. Scene changes and checkpoint resets destroy the
 * tracked markers and prints, and a scene change also searches again for the terrain.
 */
using UnityEngine;
using System.Collections.Generic;

public class FootStepManager : Singleton<FootStepManager>
{
	public bool debug = false;
    [SerializeField]
	AudioClip[] defaultFootStep;
    [DarkTonic.MasterAudio.SoundGroup]
    public string defaultFootStepGroup;
    [SerializeField]
    List<TagStringAssociation> tagStringAssociations;
    [SerializeField]
    List<TagInformationAssociation> tagAudioClipAssociations;
    /// <summary>
    /// Shared by all the Get...ForTerrainTag methods: each checks it first, a successful scan
    /// replaces it, and a miss leaves it as it was.
    /// </summary>
    public TagInformationAssociation lastTagRetrieved;
	public Terrain activeTerrain;
	public TerrainData activeTerrainData;
	/// <summary>
	/// Set when no terrain could be found, so later lookups skip the scene search; cleared on each
	/// active scene change.
	/// </summary>
	private bool noTerrainInScene = false;
    private TerrainDetector terrainDetector;
    /// <summary>
    /// Both tracking lists are created on first use by whichever accessor touches them first.
    /// </summary>
    private List<FootstepMarker> currentFootStepMarkers;
    private List<ScentPrint> currentScentPrints;

	void OnEnable()
	{
        // Seeds the cache with a fresh association whose terrainTag is the enum default Unknown,
        // so until another tag is cached an Unknown lookup returns that object's constructor
        // values (for example volume 0.6 and null clips) instead of each method's own fallback.
        lastTagRetrieved = new TagInformationAssociation();
        // These two subscriptions are removed in OnDisable, so any handler added here needs a
        // matching removal there.
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += ActiveSceneChanged;
        SaveManager.checkPointReset += SaveManager_checkPointReset;
    }

    private void SaveManager_checkPointReset()
    {
        // A checkpoint reset destroys placed prints and markers but keeps the current terrain.
        ClearScentPrints();
        ClearFootPrintMarkers();
    }

    void OnDisable() {
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= ActiveSceneChanged;
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
    }
	
	void ActiveSceneChanged(UnityEngine.SceneManagement.Scene oldScene, UnityEngine.SceneManagement.Scene newScene) 
	{
		// Clears the latch so the new scene is searched even if the previous one had no terrain.
		noTerrainInScene = false;
		AutomaticallyAssignTerrain();
        ClearScentPrints();
        ClearFootPrintMarkers();
	}

	void AutomaticallyAssignTerrain()
	{
		if(noTerrainInScene == false)
		{
			// A FootstepTerrain object in the scene takes precedence; Terrain.activeTerrain is
			// only the fallback.
			FootstepTerrain myScene = GameObject.FindObjectOfType(typeof(FootstepTerrain)) as FootstepTerrain;
			if(myScene != null)
			{
				activeTerrain = myScene.defaultTerrain;
			}
			else
			{
				Debug.LogWarning("No FootstepTerrain found in scene.  Using the Unity one, but it might be wrong.", this);
				activeTerrain = Terrain.activeTerrain;
			}
			
			// If neither source gives a terrain, including a FootstepTerrain whose defaultTerrain
			// is null, the latch stops further searches until the scene changes.
			if ( activeTerrain != null )
			{
				activeTerrainData = activeTerrain.terrainData;
				// The detector is rebuilt on each assignment so it reads the terrain just chosen.
				terrainDetector = new TerrainDetector(activeTerrain);
			}
			else 
			{
				noTerrainInScene = true;
			}
		}
	}

    public TerrainTags GetTerrainTagForTag(string tag) 
    {
        // Texture prefixes use hyphens where tags use spaces, so a prefix like Dry-Grass is
        // compared as Dry Grass; the comparison is exact and case-sensitive.
        string realTag = tag.Replace('-', ' ');
        if (tagAudioClipAssociations != null)
        {
            foreach (TagStringAssociation tagAndString in tagStringAssociations)
            {
                if (tagAndString.tag == realTag)
                {
                    return tagAndString.terrainTag;
                }
            }
        }
        // An unmatched prefix gives Unknown.
        return TerrainTags.Unknown;
    }

    public AudioClip[] GetAudioClipForTerrainTag(TerrainTags terrainTag)
    {
        AudioClip[] defaultFootstep = defaultFootStep;
        // On a cache hit the cached clips are returned as they stand, even if that array is null.
        if (lastTagRetrieved != null && lastTagRetrieved.terrainTag == terrainTag)
        {
            return lastTagRetrieved.audio;
        }
        else if (tagAudioClipAssociations != null)
        {
            foreach (TagInformationAssociation tagAndClips in tagAudioClipAssociations)
            {
                if (tagAndClips.terrainTag == terrainTag)
                {
                    lastTagRetrieved = tagAndClips;
                    return tagAndClips.audio;
                }
            }
        }
        return defaultFootstep;
    }

    /// <summary>
    /// Mouse, Rat and Scumsnout each use their own group when it is set, meaning not null, empty or
    /// "[None]"; None borrows the mouse group; anything else falls back to the entry's
    /// audioSoundGroup, returned even if it is "[None]". With no matching entry the result is
    /// defaultFootStepGroup.
    /// </summary>
    public string GetAudioGroupForTerrainTag(TerrainTags terrainTag, TrailType trailType)
    {
        if (debug)
        {
            Debug.Log("GetAudioForTerrainTag(" + terrainTag.ToString() + ", " + trailType);
        }

        string audioSoundGroup = defaultFootStepGroup;
        if (lastTagRetrieved != null && lastTagRetrieved.terrainTag == terrainTag)
        {
            // None is tested on its own and returns; if the mouse group is unset, control drops
            // into the chain below, where None matches no branch and ends on audioSoundGroup.
            if (trailType == TrailType.None && !string.IsNullOrEmpty(lastTagRetrieved.audioSoundGroupMouse) && lastTagRetrieved.audioSoundGroupMouse != "[None]")
            {
                return lastTagRetrieved.audioSoundGroupMouse;
            }
            if (trailType == TrailType.Mouse && !string.IsNullOrEmpty(lastTagRetrieved.audioSoundGroupMouse) && lastTagRetrieved.audioSoundGroupMouse != "[None]")
            {
                return lastTagRetrieved.audioSoundGroupMouse;
            }
            else if (trailType == TrailType.Rat && !string.IsNullOrEmpty(lastTagRetrieved.audioSoundGroupRat) && lastTagRetrieved.audioSoundGroupRat != "[None]")
            {
                return lastTagRetrieved.audioSoundGroupRat;
            }
            else if (trailType == TrailType.Scumsnout && !string.IsNullOrEmpty(lastTagRetrieved.audioSoundGroupScumsnout) && lastTagRetrieved.audioSoundGroupScumsnout != "[None]")
            {
                return lastTagRetrieved.audioSoundGroupScumsnout;
            }
            else
            {
                return lastTagRetrieved.audioSoundGroup;
            }
        }
        else if (tagAudioClipAssociations != null)
        {
            foreach (TagInformationAssociation tagAndClips in tagAudioClipAssociations)
            {
                if (tagAndClips.terrainTag == terrainTag)
                {
                    // The cache is set before the checks below, so tagAndClips and
                    // lastTagRetrieved name the same entry in them.
                    lastTagRetrieved = tagAndClips;

                    if (trailType == TrailType.None && !string.IsNullOrEmpty(tagAndClips.audioSoundGroupMouse) && lastTagRetrieved.audioSoundGroupMouse != "[None]")
                    {
                        return tagAndClips.audioSoundGroupMouse;
                    }
                    if (trailType == TrailType.Mouse && !string.IsNullOrEmpty(tagAndClips.audioSoundGroupMouse) && lastTagRetrieved.audioSoundGroupMouse != "[None]")
                    {
                        return tagAndClips.audioSoundGroupMouse;
                    }
                    else if (trailType == TrailType.Rat && !string.IsNullOrEmpty(tagAndClips.audioSoundGroupRat) && lastTagRetrieved.audioSoundGroupRat != "[None]")
                    {
                        return tagAndClips.audioSoundGroupRat;
                    }
                    else if (trailType == TrailType.Scumsnout && !string.IsNullOrEmpty(tagAndClips.audioSoundGroupScumsnout) && lastTagRetrieved.audioSoundGroupScumsnout != "[None]")
                    {
                        return tagAndClips.audioSoundGroupScumsnout;
                    }
                    else
                    {
                        return tagAndClips.audioSoundGroup;
                    }
                }
            }
        }
        return audioSoundGroup;
    }

    public float GetAudioLevelForTerrainTag(TerrainTags terrainTag, bool sneaking)
    {
        // An unmatched tag gives a volume of 0, unlike the 1.0 fallback of the modifier getters.
        float audioLevel = 0.0f;
        if (lastTagRetrieved != null && lastTagRetrieved.terrainTag == terrainTag)
        {
            if (sneaking)
            {
                return lastTagRetrieved.sneakAudioLevel;
            }
            else
            {
                return lastTagRetrieved.normalAudioLevel;
            }
        }
        else if (tagAudioClipAssociations != null)
        {
            foreach (TagInformationAssociation tagAndClips in tagAudioClipAssociations)
            {
                if (tagAndClips.terrainTag == terrainTag)
                {
                    lastTagRetrieved = tagAndClips;
                    if (sneaking)
                    {
                        return lastTagRetrieved.sneakAudioLevel;
                    }
                    else
                    {
                        return lastTagRetrieved.normalAudioLevel;
                    }
                }
            }
        }
        return audioLevel;
    }

    public float GetAINoiseModifierForTerrainTag(TerrainTags terrainTag)
    {
        // An unmatched tag gives 1.
        float noiseModifier = 1.0f;
        if (lastTagRetrieved != null && lastTagRetrieved.terrainTag == terrainTag)
        {
            return lastTagRetrieved.aiNoiseModifier;
        }
        else if (tagAudioClipAssociations != null)
        {
            foreach (TagInformationAssociation tagAndClips in tagAudioClipAssociations)
            {
                if (tagAndClips.terrainTag == terrainTag)
                {
                    lastTagRetrieved = tagAndClips;
                    return lastTagRetrieved.aiNoiseModifier;
                }
            }
        }
        return noiseModifier;
    }

    public float GetBreadcrumbLifetimeModifierForTerrainTag(TerrainTags terrainTag, bool sneaking)
    {
        // Sneaking selects sneakBreadcrumbLifeModifier, whose constructor default is 0 while
        // breadcrumbLifeModifier defaults to 1; an unmatched tag gives 1.
        float lifetimeModifier = 1.0f;
        if (lastTagRetrieved != null && lastTagRetrieved.terrainTag == terrainTag)
        {
            if (sneaking)
            {
                return lastTagRetrieved.sneakBreadcrumbLifeModifier;
            }
            else
            {
                return lastTagRetrieved.breadcrumbLifeModifier;
            }
        }
        else if (tagAudioClipAssociations != null)
        {
            foreach (TagInformationAssociation tagAndClips in tagAudioClipAssociations)
            {
                if (tagAndClips.terrainTag == terrainTag)
                {
                    lastTagRetrieved = tagAndClips;
                    if (sneaking)
                    {
                        return lastTagRetrieved.sneakBreadcrumbLifeModifier;
                    }
                    else
                    {
                        return lastTagRetrieved.breadcrumbLifeModifier;
                    }
                }
            }
        }
        return lifetimeModifier;
    }

    public float GetPlayerSpeedModifierForTerrainTag(TerrainTags terrainTag)
    {
        // An unmatched tag gives 1.
        float speedModifier = 1.0f;
        if (lastTagRetrieved != null && lastTagRetrieved.terrainTag == terrainTag)
        {
            return lastTagRetrieved.playerSpeedModifier;
        }
        else if (tagAudioClipAssociations != null)
        {
            foreach (TagInformationAssociation tagAndClips in tagAudioClipAssociations)
            {
                if (tagAndClips.terrainTag == terrainTag)
                {
                    lastTagRetrieved = tagAndClips;
                    return lastTagRetrieved.playerSpeedModifier;
                }
            }
        }
        return speedModifier;
    }

    public float GetRatSpeedModifierForTerrainTag(TerrainTags terrainTag)
    {
        // An unmatched tag gives 1.
        float speedModifier = 1.0f;
        if (lastTagRetrieved != null && lastTagRetrieved.terrainTag == terrainTag)
        {
            return lastTagRetrieved.ratSpeedModifier;
        }
        else if (tagAudioClipAssociations != null)
        {
            foreach (TagInformationAssociation tagAndClips in tagAudioClipAssociations)
            {
                if (tagAndClips.terrainTag == terrainTag)
                {
                    lastTagRetrieved = tagAndClips;
                    return lastTagRetrieved.ratSpeedModifier;
                }
            }
        }
        return speedModifier;
    }

    public float GetScentLifetimeModifierForTerrainTag(TerrainTags terrainTag)
    {
        // Unlike the other modifier getters, an unmatched tag gives 0 here, not 1.
        float lifetimeModifier = 0.0f;
        if (lastTagRetrieved != null && lastTagRetrieved.terrainTag == terrainTag)
        {
            return lastTagRetrieved.scentLifeModifier;
        }
        else if (tagAudioClipAssociations != null)
        {
            foreach (TagInformationAssociation tagAndClips in tagAudioClipAssociations)
            {
                if (tagAndClips.terrainTag == terrainTag)
                {
                    lastTagRetrieved = tagAndClips;
                    return lastTagRetrieved.scentLifeModifier;
                }
            }
        }
        return lifetimeModifier;
    }

    public TerrainTags GetTerrainTagForTerrainAt(Vector3 targetPosition)
    {
        // Any missing terrain, detector, out-of-range texture index or missing texture leaves the
        // result at Unknown.
        TerrainTags foundTerrainTag = TerrainTags.Unknown;
        if (activeTerrainData == null)
        {
            // Assignment is retried only while the data is missing; the latch makes the retry skip
            // the scene search when the scene has no terrain.
            AutomaticallyAssignTerrain();
        }
        if (activeTerrainData != null && activeTerrain != null)
        {
            if (terrainDetector == null)
            {
                terrainDetector = new TerrainDetector(activeTerrain);
            }
            if (terrainDetector != null)
            {
                int texid = terrainDetector.GetActiveTerrainTextureIdx(targetPosition);
                // Only an index from 0 to splatPrototypes.Length - 1 is looked up; anything else,
                // such as a negative index, counts as no texture.
                if (0 <= texid && texid < activeTerrainData.splatPrototypes.Length)
                {
                    SplatPrototype currentSplat = activeTerrainData.splatPrototypes[texid];
                    if (currentSplat != null && currentSplat.texture != null)
                    {
                        if (debug)
                        {
                            Debug.Log("Splat Texture Name: " + currentSplat.texture.name + " Split: " + currentSplat.texture.name.Split('_')[0]);
                        }
                        // The part before the first underscore is the lookup key, so a texture
                        // named Mud_Diffuse yields Mud; a name with no underscore is used whole.
                        foundTerrainTag = GetTerrainTagForTag(currentSplat.texture.name.Split('_')[0]);
                    }
                    else
                    {
                        foundTerrainTag = TerrainTags.Unknown;
                    }
                }
                else
                {
                    foundTerrainTag = TerrainTags.Unknown;
                }
            }
            else
            {
                foundTerrainTag = TerrainTags.Unknown;
            }
        }

        return foundTerrainTag;
    }

    public List<FootstepMarker> GetCurrentFootstepMarkers()
    {
        // The live list is returned, not a copy, so callers see the same instance that the Clear
        // methods empty.
        if (currentFootStepMarkers == null)
        {
            currentFootStepMarkers = new List<FootstepMarker>();
        }

        return currentFootStepMarkers;
    }

    /// <summary>
    /// Adds the marker once and returns true; returns false if it was already tracked, so the list
    /// holds no duplicates.
    /// </summary>
    public bool AddFootstepMarker(FootstepMarker newMarker)
    {
        if (currentFootStepMarkers == null)
        {
            currentFootStepMarkers = new List<FootstepMarker>();
        }

        if (!currentFootStepMarkers.Contains(newMarker))
        {
            currentFootStepMarkers.Add(newMarker);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns whether the marker was tracked and removed; the marker itself is not destroyed.
    /// </summary>
    public bool RemoveFootstepMarker(FootstepMarker oldMarker)
    {
        if (currentFootStepMarkers == null)
        {
            currentFootStepMarkers = new List<FootstepMarker>();
        }

        if (currentFootStepMarkers.Contains(oldMarker))
        {
            currentFootStepMarkers.Remove(oldMarker);
            return true;
        }
        return false;
    }

    public List<ScentPrint> GetCurrentScentPrints()
    {
        // The live list is returned, not a copy.
        if (currentScentPrints == null)
        {
            currentScentPrints = new List<ScentPrint>();
        }

        return currentScentPrints;
    }

    /// <summary>
    /// Adds the print once; returns false if it was already tracked.
    /// </summary>
    public bool AddScentPrint(ScentPrint newPrint)
    {
        if (currentScentPrints == null)
        {
            currentScentPrints = new List<ScentPrint>();
        }

        if (!currentScentPrints.Contains(newPrint))
        {
            currentScentPrints.Add(newPrint);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns whether the print was removed; the print is not destroyed.
    /// </summary>
    public bool RemoveScentPrint(ScentPrint oldPrint)
    {
        if (currentScentPrints == null)
        {
            currentScentPrints = new List<ScentPrint>();
        }

        if (currentScentPrints.Contains(oldPrint))
        {
            currentScentPrints.Remove(oldPrint);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the index of the smallest distance among the first totalHits entries, keeping the
    /// earlier index on ties; for distances 4, 2, 2 it returns 1. With null hits or totalHits of 0
    /// or 1 it returns 0, so callers must know there was a hit, and totalHits must not exceed
    /// hits.Length.
    /// </summary>
    public static int IndexOfClosestRaycastHit(Vector3 myPos, RaycastHit[] hits, int totalHits)
    {
        int result = 0;
        if (hits != null && totalHits > 1)
        {
            float distance = hits[0].distance;
            for (int i = 1; i < totalHits; ++i)
            {
                if (distance > hits[i].distance)
                {
                    distance = hits[i].distance;
                    result = i;
                }
            }
        }
        return result;
    }

    public void ClearScentPrints()
    {
        if (currentScentPrints != null)
        {
            // Walks from the end and destroys the GameObject of each non-null print; Unity's null
            // test also skips prints already destroyed, and the list is then emptied in one step.
            for (int i = currentScentPrints.Count - 1; i > -1; --i)
            {
                if (currentScentPrints[i] != null)
                {
                    Destroy(currentScentPrints[i].gameObject);
                }
            }
            currentScentPrints.Clear();
        }
    }

    public void ClearFootPrintMarkers()
    {
        if (currentFootStepMarkers != null)
        {
            // Same pattern as ClearScentPrints: destroy each remaining marker's GameObject, then
            // empty the list.
            for (int i = currentFootStepMarkers.Count - 1; 0 <= i; --i)
            {
                if (currentFootStepMarkers[i] != null)
                {
                    Destroy(currentFootStepMarkers[i].gameObject);
                }
            }
            currentFootStepMarkers.Clear();
        }
    }
}
