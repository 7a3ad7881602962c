/*
 * Holds the game's scent tables and the player's knowledge of scents, and drives the smell level
 * of every scent particle pool. Scene changes and the Smell's active-smell event both end in
 * ChangeSmellLevel, which restarts a single coroutine that pushes the level to the pools ten per
 * frame. Icon sprites and colors are indexed by the ScentObjectType int value, while notes,
 * materials and known flags are found by searching inspector lists. Known flags live on
 * scentTypeNotes entries; LearnScent, ResetKnownScents and LoadMe change them, and SaveMe writes
 * them out as enum ints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZalraFen.GameOver.TheEnd;
using CMSimpleJSON;

public class ScentManager : Singleton<ScentManager>
{
    /// <summary>
    /// The protected constructor stops other code from creating the manager with new.
    /// </summary>
    protected ScentManager() { }

    public bool debug = false;

    public delegate void ScentLearned(ScentObjectType scentLearned);
    /// <summary>
    /// Raised by LearnScent with the type just learned, only on the call that first marks it known.
    /// </summary>
    public static event ScentLearned scentLearned;

    [Serializable()]
    public class ScentData
    {
        /// <summary>
        /// ScentIndicator re-aims and swaps its icon when this is true, then clears it.
        /// </summary>
        public bool updateIndicator;
        public ScentObjectType type;
        public GameObject sourceObject;
        public float strength;
        /// <summary>
        /// ScentGUI reads only the y (yaw) part, while ScentIndicator applies the whole vector as
        /// local Euler angles.
        /// </summary>
        public Vector3 direction;
        /// <summary>
        /// ScentIndicator fades and expires against this time, and ScentGUI's HasScentIcon sets it
        /// one second ahead.
        /// </summary>
        public float lastDetectedTime;
        public Color myScentColor;
    }

    [Serializable()]
    public class ScentTypeMaterial
    {
        public ScentNoteType myType;
        public Material material_trail;
        public Material material_icon;
    }

    [Serializable()]
    public class ScentTypeLevelBreakdown
    {
        [Tooltip("Type")]
        public ScentNoteType myType;
        public float emissionRate;
        [Tooltip("Emisison Rate")]
        public float duration;
        [Tooltip("Level 1")]
        public ScentNoteType level1Type;
        [Tooltip("Level 2")]
        public ScentNoteType level2Type;
        /// <summary>
        /// Level 3 always resolves back to the base type itself.
        /// </summary>
        public ScentNoteType level3Type { get { return myType; } }
    }

    public List<Color> scentColors;
    public List<Sprite> scentIconSprites;
    [Tooltip("Type; Level 1; Level 2; Level 3")]
    public List<ScentTypeLevelBreakdown> scentTypeLevelBreakdowns;
    public List<ScentTypeMaterial> scentTypeMaterials;
    public List<ScentObjectData> scentTypeNotes;
    public int currentSmellLevel = 1; // 1 = normal operation. 2 = active smelling

    [HideInInspector]
    public float normalSmellRange = 10f;
    [HideInInspector]
    public float activeSmellRange = 20f;
    [HideInInspector]
    public float sprintSmellRange = 0f;
    public List<ScentObjectType> defaultKnownScentObjectTypes;
    /// <summary>
    /// Replaced on every scene change by a search of the newly active scene.
    /// </summary>
    public ScentParticlePool_ScentType[] allScentParticlePools;
    public Material defaultMaterial;
    public ReturnNoteData defaultNoteData;

    public enum ScentNoteType
    {
        None = -1,

        Earthy, //dirt, soil, mushroom
        Nutty, //butter, nuts, PB
        Vegetable, //carrot, onion, tuber
        Herby, //mint, basil
        Floral, //flowers
        Pungent, //garlic, onion
        Mineral, //rock, oil
        Briny, //brine, fish
        Clammy, //slime, worm
        Fishy, //fish
        Animal, // (Rat, Mouse, Gizmo)
        Musky, //some animals
        Spicy, //black pepper, horseradish
        Fruity, //fruit
        Organic, //dairy, animal flesh
        Woody,

        Fresh = 120,
        Rotten = 170,
    }

    /// <summary>
    /// Each member's int value is its index into scentIconSprites and scentColors and is what
    /// SaveMe writes, so renumbering a member changes both lookups and the meaning of saved data.
    /// The values are not contiguous, and GetEffectiveScentType depends on members named Unknown...
    /// lying below the types they stand for.
    /// </summary>
    public enum ScentObjectType 
    {
        None,

        Unknown,
        UnknownAnimal,
        UnknownFriendlyAnimal,
        Mouse,
        Mole,
        Squirrel,
        Player_Character,
        UnknownEnemyAnimal,
        Stoat,
        Rat,
        Weret,

        Snake = 57,

        Shrimp = 13,
        Garlic,
        Onion,
        Tomato,
        Apple,
        Blackberry = 19,
        Carrot,
        Honey,
        Potato,
        Pickle = 24,
        Sauerkraut = 30,
        Rosemary,
        Fish,
        Mushroom,
        Hotroot,
        Pumpkin,
        Foxglove = 50,
        ChiliPepper = 54,
        Corn,
        Beet,
        Smoke = 58,
        Cedar,
        Dirt,
        Lilac,
        Methane,
        Pine,
        Rose,
        Ale,
        Bread,
        Butter,
        Cattail,
        Cheese,
        Vinegar,
        Oil,
        Tobacco,
        Liam,
        Sophia,
        Badger,
        Bat,
        Cat,
        Radish,
        Hare,
        Hedgehog,
        Owl,
        Shrew,
        Chamomile,
        Cinnamon,
        Ginkgo,
        Mint,
        Nasturtium,
        Valerian,
        Vanilla,
        Eggplant,
        Pineapple,
        Flour
    }

    [Serializable]
    public class NoteData
    {
        public ScentNoteType noteType;
    }

    [Serializable]
    public class ReturnNoteData
    {
        public ScentNoteType noteType;
        public float emissionRate;
        [Tooltip("Emisison Rate")]
        public float duration;
    }

    public enum NoteLevel { Low, Mid, High }
    public enum ScentObjectFreshness { Rotten = -10, Neutral = 0, Fresh = 10 }

    [Serializable]
    public class ScentObjectData
    {       
        [HideInInspector]
        public string name = "New Scent";
        public ScentObjectType myType;
        public NoteData highNote;
        public NoteData midNote;
        public NoteData lowNote;
        public float emissionRate;
        [Tooltip("Emisison Rate")]
        public float duration;
        public bool known;
        public Material material_trail;
        public Material material_icon;
    }

    /// <summary>
    /// Hooks the static events. defaultNoteData is created here if unset, because the note
    /// resolvers return it as their fallback.
    /// </summary>
    private void OnEnable()
    {
        Smell.playerActiveSmell += PlayerActiveSmell;
        SceneManager.activeSceneChanged += ActiveSceneChanged;

        if(defaultNoteData == null)
        {
            defaultNoteData = new ReturnNoteData();
        }
    }

    private void OnDisable()
    {
        // The events are static and hold a delegate to this instance, so they would keep calling
        // it after it is disabled unless unsubscribed.
        Smell.playerActiveSmell -= PlayerActiveSmell;
        SceneManager.activeSceneChanged -= ActiveSceneChanged;
    }

    private void ActiveSceneChanged(Scene oldScene, Scene newScene)
    {
        // Pools are searched for again because the old array refers to the previous scene's
        // objects. The level is then reset to 1 after a short delay.
        allScentParticlePools = FindObjectsOfType<ScentParticlePool_ScentType>();
        StartCoroutine(WaitToUpdateSmellLevel(1));
    }

    private IEnumerator WaitToUpdateSmellLevel(int newSmellLevel)
    {
        yield return new WaitForSeconds(0.5f); //wait a tiny while so we're sure that all scenes are done getting activated
        ChangeSmellLevel(newSmellLevel);
    }

    //event 
    private void PlayerActiveSmell(bool activeSmelling)
    {
        // true maps to smell level 2 and false to level 1.
        if(activeSmelling == true)
        {
            ChangeSmellLevel(2);
        } else
        {
            ChangeSmellLevel(1);
        }
    }

    /// <summary>
    /// Only one update pass runs at a time; a new level stops a half-done pass so that pools don't
    /// end up with levels from two passes mixed.
    /// </summary>
    private void ChangeSmellLevel(int newSmellLevel)
    {
        currentSmellLevel = newSmellLevel;
        if (updateScentObjectsCoroutine != null)
            StopCoroutine(updateScentObjectsCoroutine);//stop the coroutine if it is already running and we need to change levels again
        updateScentObjectsCoroutine = StartCoroutine(UpdateScentObjectsToNewSmellLevel(newSmellLevel));
    }

    private Coroutine updateScentObjectsCoroutine;

    /// <summary>
    /// Spreads ChangeToScentLevel over frames: with 25 pools it yields after the 10th and 20th, so
    /// the pass spans three frames. A null array ends the coroutine at once.
    /// </summary>
    private IEnumerator UpdateScentObjectsToNewSmellLevel(int newSmellLevel)
    {
        int scentObjectUpdateSentinel = 0;
        if(allScentParticlePools != null)
        {
            scentObjectUpdateSentinel = 0;
            foreach(ScentParticlePool_ScentType loopScentObject in allScentParticlePools)
            {
                loopScentObject.ChangeToScentLevel(newSmellLevel);
                scentObjectUpdateSentinel++;
                if (scentObjectUpdateSentinel % 10 == 0) 
                    yield return new WaitForEndOfFrame(); //every X do a thing, wait for the end of the frame so that we don't create too many at once and cause lag
            }
        }
    }

    private void Start()
    {
        if (scentTypeNotes == null)
            scentTypeNotes = new List<ScentObjectData>();
        if (scentTypeMaterials == null)
            scentTypeMaterials = new List<ScentTypeMaterial>();

        // Built only when the inspector list is empty. The list is indexed by enum int, so it is
        // padded with null up to each value; with Flour at 92 it ends with 93 entries, and unused
        // numbers such as 12 stay null.
        if(scentIconSprites == null || scentIconSprites.Count == 0)
        {
            scentIconSprites = new List<Sprite>();
            Array scentMaterialTypes = Enum.GetValues(typeof(ScentObjectType));
            foreach (ScentObjectType loop in scentMaterialTypes)
            {
                while (scentIconSprites.Count <= (int)loop)
                    scentIconSprites.Add(null);
                scentIconSprites[(int)loop] = LoadIconForScentType(loop.ToString());
            }
        }
    }

    //object, not type
    public ReturnNoteData ResolveNoteDataForScentTypeObjectNoteLevel(ScentObjectType scentObjectType, NoteLevel noteLevel)
    {
        // When no entry matches, the shared defaultNoteData instance itself is returned, so a
        // caller that changes it changes the fallback for everyone. The first matching entry wins,
        // and its note for the requested level is copied into a new object together with that
        // entry's rate and duration.
        ReturnNoteData returnedData = defaultNoteData;
        bool foundData = false;

        if (scentTypeNotes != null)
        {
            foreach (ScentObjectData loopData in scentTypeNotes)
            {
                if (loopData.myType == scentObjectType)
                {
                    foundData = true;
                    returnedData = new ReturnNoteData();
                    returnedData.emissionRate = loopData.emissionRate;
                    returnedData.duration = loopData.duration;

                    switch (noteLevel)
                    {
                        case NoteLevel.Low:
                            returnedData.noteType = loopData.lowNote.noteType;
                            break;
                        case NoteLevel.Mid:
                            returnedData.noteType = loopData.midNote.noteType;
                            break;
                        case NoteLevel.High:
                            returnedData.noteType = loopData.highNote.noteType;
                            break;
                    }
                    break;
                }
            }
        }
        if(foundData == false)
        {
            Debug.LogWarning("Scent Object Type Not Found: " + scentObjectType.ToString());
        }
        return returnedData;
    }

    public ReturnNoteData ResolveNoteDataForFreshnessLevel(ScentObjectFreshness freshness)
    {
        // The freshness argument is not read; every call gets the shared default.
        return defaultNoteData;
    }

    /// <summary>
    /// Every matching breakdown is visited, so the last one in the list wins. Levels below 2 give
    /// level1Type, level 2 gives level2Type, and anything higher gives the base type; with no
    /// match, the input comes back unchanged.
    /// </summary>
    public ScentNoteType ResolveScentTypeForScentLevel(ScentNoteType scentType, int scentLevel)
    {
        ScentNoteType retType = scentType;
        if (scentTypeLevelBreakdowns != null)
        {
            foreach (ScentTypeLevelBreakdown loopData in scentTypeLevelBreakdowns)
            {
                if (loopData.myType == scentType)
                {
                    if (scentLevel < 2)
                    {
                        retType = loopData.level1Type;
                    }
                    else if (scentLevel == 2)
                    {
                        retType = loopData.level2Type;
                    }
                    else
                    {
                        retType = loopData.level3Type;
                    }
                }
            }
        }
        return retType;
    }

    /// <summary>
    /// The last matching entry wins; with none, defaultMaterial is returned.
    /// </summary>
    public Material ResolveScentTrailMaterialForScentType(ScentNoteType scentType)
    {
        Material retMat = defaultMaterial; //default material
        foreach(ScentTypeMaterial loopData in scentTypeMaterials)
        {
            if(loopData.myType == scentType)
            {
                retMat = loopData.material_trail;
            }
        }
        return retMat;
    }

    //object, not type
    public Material ResolveScentTrailMaterialForScentType(ScentObjectType scentObjectType)
    {
        // Same last-match rule, but searched in the per-object scentTypeNotes list.
        Material retMat = defaultMaterial; //default material
        foreach(ScentObjectData loopData in scentTypeNotes)
        {
            if(loopData.myType == scentObjectType)
            {
                retMat = loopData.material_trail;
            }
        }
        return retMat;
    }

    /// <summary>
    /// Same last-match rule as the trail lookup, returning the icon material instead.
    /// </summary>
    public Material ResolveScentIconMaterialForScentType(ScentNoteType scentType)
    {
        Material retMat = defaultMaterial; //default material
        foreach (ScentTypeMaterial loopData in scentTypeMaterials)
        {
            if (loopData.myType == scentType)
            {
                retMat = loopData.material_icon;
            }
        }
        return retMat;
    }

    //object, not type
    public Material ResolveScentIconMaterialForScentType(ScentObjectType scentObjectType)
    {
        Material retMat = defaultMaterial; //default material
        foreach (ScentObjectData loopData in scentTypeNotes)
        {
            if (loopData.myType == scentObjectType)
            {
                retMat = loopData.material_icon;
            }
        }
        return retMat;
    }

    /// <summary>
    /// A known type gets its own sprite, which may be null if none was loaded; an unknown type gets
    /// the Unknown sprite at index 1. A known type beyond the end of the list falls back to index
    /// 0, the None slot.
    /// </summary>
    public Sprite GetScentIconForScentType(ScentObjectType type)
    {
        //if known, return the icon as it is. Else, return the unknown icon
        if (ScentKnown(type) == true)
        {
            if((int)type < scentIconSprites.Count)
            {
                return scentIconSprites[(int)type];
            }
        } else
        {
            return scentIconSprites[(int)ScentObjectType.Unknown];
        }
            
        return scentIconSprites[0];
    }

    /// <summary>
    /// Known types pass through unchanged; others become their Unknown... category through
    /// GetEffectiveScentType.
    /// </summary>
    public ScentObjectType GetCurrentScentObjectTypeForScentObjectType(ScentObjectType type)
    {
        if (ScentKnown(type) == true)
        {
            return type;
        }
        else
        {
            return GetEffectiveScentType(type);
        }
    }

    public Texture GetScentTextureForScentType(ScentObjectType type)
    {
        // Inherits every fallback of the icon lookup, including the chance of a null sprite.
        return GetScentIconForScentType(type).texture;
    }

    /// <summary>
    /// Colors are chosen per Unknown category, never per specific type. The type is first replaced
    /// by GetEffectiveScentType, so every result comes from index 0, 1, 2, 3 or 8 of scentColors;
    /// for Rat, that is UnknownEnemyAnimal at 8. When the index lies beyond the list, the Unknown
    /// color at index 1 is used.
    /// </summary>
    public Color GetColorForScentByType(ScentObjectType type)
    {
        if (debug)
        {
            Debug.Log("ScentManager.GetColorForScentByType(" + type.ToString() + ")", this);
        } 

        type = GetEffectiveScentType(type);

        if(debug)
        {
            Debug.Log("Getting color for type: " + type.ToString(), this);
        } 

        //if known, return the icon as it is. Else, get the earliest unknown variant
        if (ScentKnown(type) == true)
        {
            if((int)type < scentColors.Count) //do if we have an ojject there
            {
                return scentColors[(int)type];
            }
        } else
        {
            type = GetEffectiveScentType(type);
            if ((int)type < scentColors.Count) //do if we have an ojject there
            {
                return scentColors[(int)type];
            }
        }
        return scentColors[(int)ScentObjectType.Unknown];
    }

    /// <summary>
    /// Each matching entry not yet known is marked known and triggers a journal popup, the
    /// scentLearned event and the achievement. Meeting an entry that is already known ends the
    /// method, so repeat calls for a type do nothing.
    /// </summary>
    public void LearnScent(ScentObjectType type)
    {
        if(scentTypeNotes != null)
        {
            foreach(ScentObjectData loopData in scentTypeNotes)
            {
                if(loopData.myType == type)
                {
                    if (loopData.known == true) //if we already know it, no effect
                        return;

                    loopData.known = true;
                    string popupText = loopData.myType.ToString();
                    // The enum name has no space, so this one is spelled out for the popup.
                    if(popupText == "ChiliPepper")
                    {
                        popupText = "Chili Pepper";
                    }
                    JournalManager.instance.NewPopupText("Scent Learned: " + popupText);

                    if(scentLearned != null)
                    {
                        scentLearned(type);
                    }
                    if(AchievementManager.instance.GetAchievementStatus(Achievement.Type.Smell_My_Finger) == false)
                    {
                        AchievementManager.instance.SetAchievementStatus(Achievement.Type.Smell_My_Finger, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The first entry with that type decides the result; a type with no entry counts as unknown.
    /// </summary>
    public bool ScentKnown(ScentObjectType type)
    {

        if(scentTypeNotes != null)
        {
            foreach(ScentObjectData loopData in scentTypeNotes)
            {
                if(loopData.myType == type)
                {
                    return loopData.known;
                }
            }
        }
        return false;
    }

    public List<ScentObjectType> GetKnownScentTypes()
    {
        List<ScentObjectType> retTypes = new List<ScentObjectType>();

        foreach (ScentObjectData loopData in scentTypeNotes)
        {
            if(loopData != null)
            {
                if(loopData.known == true)
                {
                    retTypes.Add(loopData.myType);
                }
            }
        }

        return retTypes;
    }

    /// <summary>
    /// Lists known types that are not in the default set, meaning ones that were learned or marked
    /// known by a load.
    /// </summary>
    public List<ScentObjectType> GetKnownLearnableScentTypes()
    {
        List<ScentObjectType> retTypes = new List<ScentObjectType>();

        foreach (ScentObjectData loopData in scentTypeNotes)
        {
            if (loopData != null)
            {
                if (loopData.known == true && defaultKnownScentObjectTypes.Contains(loopData.myType) == false)
                {
                    retTypes.Add(loopData.myType);
                }
            }
        }

        return retTypes;
    }

    public bool IsDefaultKnownScent(ScentObjectType type)
    {
        return defaultKnownScentObjectTypes.Contains(type);
    }

    /// <summary>
    /// Lists every listed type outside the default set, known or not, leaving out None.
    /// </summary>
    public List<ScentObjectType> GetLearnableScentTypes()
    {
        List<ScentObjectType> retTypes = new List<ScentObjectType>();

        if(scentTypeNotes != null)
        {
            foreach(ScentObjectData loopData in scentTypeNotes)
            {
                if(IsDefaultKnownScent(loopData.myType) == false && loopData.myType != ScentObjectType.None)
                {
                    retTypes.Add(loopData.myType);
                }
            }
        }

        return retTypes;
    }

    /// <summary>
    /// Walks down the int values from the given type to 0 and returns the first member whose name
    /// starts with Unknown; numbers with no member print as digits and are skipped. Rat (10) checks
    /// Rat and Stoat, then finds UnknownEnemyAnimal at 8. Mouse (4) gives UnknownFriendlyAnimal at
    /// 3, and None gives None. The match is by name, so renaming members changes the result.
    /// </summary>
    private ScentObjectType GetEffectiveScentType(ScentObjectType type)
    {
        if(debug)
        {
            Debug.Log("GetEffectiveScentType: " + type.ToString());
        } 

        for(int x = (int)type; x >= 0; x--)
        {
            if (debug)
            {
                Debug.Log("Type: " + ((ScentManager.ScentObjectType)x).ToString());
            } 
            if (((ScentManager.ScentObjectType)x).ToString().StartsWith("Unknown"))
            {
                if (debug)
                {
                    Debug.Log("FOUND: " + ((ScentManager.ScentObjectType)x).ToString());
                }
                return (ScentManager.ScentObjectType)x;
            }
        }
        return ScentObjectType.None;
    }

    private Sprite LoadIconForScentType(string type)
    {
        // Loads from a Resources folder path built from the member name. Resources.Load gives null
        // when nothing is found there, and the as cast gives null for a non-sprite asset.
        Sprite returnIcon = Resources.Load("ScentIcons/scent_icon_" + type, typeof(Sprite)) as Sprite;
        return returnIcon;
    }

    /// <summary>
    /// Starts from the AI importance for scent targets and adjusts three types. With a base of 5,
    /// UnknownFriendlyAnimal gives 4, Mouse gives 9 and Player_Character gives 8; all other types
    /// keep the base.
    /// </summary>
    public int GetScentTypeImportance(ScentObjectType type)
    {
        int retVal = AITargetManager.instance.ImportanceValueForType(AITargetManager.AITargetType.Scent);

        switch (type)
        {
            case ScentObjectType.UnknownFriendlyAnimal:
                retVal--;
                break;
            case ScentObjectType.Mouse:
                retVal += 4;
                break;
            case ScentObjectType.Player_Character:
                retVal += 3;
                break;
        }
        return retVal;
    }

    /// <summary>
    /// Sets each entry's known flag to exactly its membership in the default list; with that list
    /// null, nothing changes.
    /// </summary>
    public void ResetKnownScents()
    {
        if(defaultKnownScentObjectTypes != null)
        {
            foreach(ScentObjectData loopData in scentTypeNotes)
            {
                loopData.known = defaultKnownScentObjectTypes.Contains(loopData.myType);
            }
        }
    }

    /// <summary>
    /// Writes KnownScentsCount, then KnownScent_0 onward, each holding the enum int as a string;
    /// known Mouse and Apple give a count of 2 with values 4 and 17. On an exception, it logs and
    /// returns whatever was written so far.
    /// </summary>
    public JSONClass SaveMe()
    {
        JSONClass allMyData = new JSONClass();

        try
        {
            if (scentTypeNotes != null)
            {
                List<ScentObjectData> knownData = new List<ScentObjectData>();
                foreach (ScentObjectData loopData in scentTypeNotes)
                {
                    if (loopData.known == true)
                    {
                        knownData.Add(loopData);
                    }
                }

                allMyData["KnownScentsCount"] = knownData.Count.ToString();
                for (int x = 0; x < knownData.Count; x++)
                {
                    allMyData["KnownScent_" + x] = ((int)knownData[x].myType).ToString();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + name + " while saving: " + e.Message + "</color>", gameObject);
        }

        return allMyData;
    }

    public void LoadMe(JSONNode loadedData)
    {
        // Reads in two steps, so a bad count becomes 0 and the flags are still rebuilt.
        int knownCount = 0;
        try
        {
            knownCount = loadedData["KnownScentsCount"].AsInt;
        }
        catch (Exception e) //do if the above code fails and throws an error
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + name + ": " + e.Message + "</color>", gameObject);
            knownCount = 0;
        }

        try
        {
            List<ScentObjectType> knownTypes = new List<ScentObjectType>();
            for (int x = 0; x < knownCount; x++)
            {
                int nextType = loadedData["KnownScent_" + x].AsInt;
                knownTypes.Add((ScentObjectType)nextType);
            }
            // Every entry's flag is overwritten, so any type missing from the saved list, defaults
            // included, ends up unknown.
            foreach(ScentObjectData loopData in scentTypeNotes)
            {
                loopData.known = knownTypes.Contains(loopData.myType);
            }
        }
        catch (Exception e) //do if the above code fails and throws an error
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + name + ": " + e.Message + "</color>", gameObject);
        }
    }

    /// <summary>
    /// True only for the eight listed types; every other type, including UnknownEnemyAnimal, gives
    /// false.
    /// </summary>
    public bool RatCanSmell(ScentObjectType checkSmell)
    {
        bool retVal = false;

        switch (checkSmell)
        {
            //case for each item rats can smell
            case ScentObjectType.Unknown:
                retVal = true;
                break;
            case ScentObjectType.UnknownAnimal:
                retVal = true;
                break;
            case ScentObjectType.UnknownFriendlyAnimal:
                retVal = true;
                break;
            case ScentObjectType.Mouse:
                retVal = true;
                break;
            case ScentObjectType.Mole:
                retVal = true;
                break;
            case ScentObjectType.Squirrel:
                retVal = true;
                break;
            case ScentObjectType.Player_Character:
                retVal = true;
                break;
            case ScentObjectType.Foxglove:
                retVal = true;
                break;
        }

        return retVal;
    }
}
