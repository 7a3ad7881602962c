using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System;
using System.Linq;
using CMSimpleJSON;


/// <summary>
/// Singleton that keeps achievement and stat state locally and mirrors it to Steam user stats.
/// Local state still changes when Steam is not initialized.
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
    public bool debug = false;

    /// <summary>
    /// Default() replaces this list each time the component is enabled, so values set in the
    /// inspector do not survive OnEnable.
    /// </summary>
    [SerializeField]
    [ArrayElementTitleAttribute(nameof(Achievement.type))]
    private List<Achievement> achievements = null; //Master list of all the achievements this game will have

    [Header("Testing")]
    [ContextMenuItem("Test Setting this Achievement to testAchievementNewStatus's value", "TestAchievementSubmit")]
    public Achievement.Type testAchievementType;
    public bool testAchievementNewStatus;
    
    [Header("Stat Tracking")]
    public List<MultiStepAchievement.Step> NPCsHit = null;

    [SerializeField]
    private List<TrackedStat> trackedStats = null; //List of stats that will be incremented throughout the game and tracked through Steamworks.

    /// <summary>
    /// Holds the return of RequestCurrentStats, so Update retries every frame until Steam accepts
    /// the request.
    /// </summary>
    private bool requestedStats;        //To see if we've made our Steamworks stats request
    /// <summary>
    /// Set only when a successful stats callback for this game arrives.
    /// </summary>
    private bool statsValid;            //To see if the Steamworks stats we received is valid (to handle any errors or lost data)
    private CGameID gameID;             //The game's application ID - initialized in OnEnable


    protected Callback<UserStatsReceived_t> m_UserStatsReceived;        //To see if any user stats have been received from Steamworks
    protected Callback<UserStatsStored_t> m_UserStatsStored;            //To see if any user stats have been successfully stored on Steamworks
    protected Callback<UserAchievementStored_t> m_UserAchievementStored; //To see if any user achievements have been recognized by Steamworks


    // we are a singleton, subscribe etc should only happen on Awake or OnEnable & Unsubscribe on OnDisable as normal
    protected AchievementManager() { }

    private void OnEnable()
    {
        // Runs before the Steam check so the lists exist even without Steam. It also discards
        // local achievement and stat progress on every enable.
        Default();

        if (!SteamManager.Initialized) return;

        // Each Steam callback compares against this ID and ignores results for any other game.
        gameID = new CGameID(SteamUtils.GetAppID());
        Debug.LogError("GameID: " + gameID);

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);       //Creates a Steamworks callback, used when Steam returns data asynchronously
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);             //Same as above, but for stats that have been stored on Steam
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);//Same as above, but for achievements that have been stored on Steam

        // Cleared so Update issues a fresh stats request after every enable.
        requestedStats = false;
        statsValid = false;
    }


    private void OnDisable() { }

    private void Start() { }

    void TestAchievementSubmit()
    {
        SetAchievementStatus(testAchievementType, testAchievementNewStatus);
    }

    public void NPCHitWithSlingshot( string NPCName )
    {
        // Only the first step with a matching name is marked. An unknown name changes nothing but
        // still runs the completion check.
        foreach (MultiStepAchievement.Step NPC in NPCsHit)
        {
            if (NPC.name == NPCName)
            {
                NPC.value = true;
                break;
            }
        }

        // Once CheckSteps passes, every later call sets the achievement again and stores stats
        // again.
        if (MultiStepAchievement.CheckSteps(NPCsHit))
            SetAchievementStatus(Achievement.Type.Slingshot_Shenanigans, true);
    }

    private void Update()
    {
        // Results of the request arrive later through OnUserStatsReceived, not as the return
        // value.
        if (!SteamManager.Initialized) return;

        if (!requestedStats)
            requestedStats = SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// Rebuilds achievements and trackedStats from scratch. NPCsHit is built only when null, so
    /// serialized or loaded step progress is kept.
    /// </summary>
    [ContextMenu("Set Achievement List To Default")]
    public void Default()
    {
        //Create a new list of achievements
        achievements = new List<Achievement>();
        trackedStats = new List<TrackedStat>();

        // Names and descriptions are filled from Steam display attributes in OnUserStatsReceived.
        // The order here fixes the indices used by the int overloads.
        achievements.Add(new Achievement(Achievement.Type.Scouting_Ahead, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Closing_Act, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Slingshot_Shenanigans, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Glamping, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Some_Shortcut, "", ""));
        achievements.Add(new Achievement(Achievement.Type.The_Beaconing, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Tale_You_Later, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Tales_From_The_Crypt, "", ""));
        achievements.Add(new Achievement(Achievement.Type.A_Tall_Tale, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Neither_Rain_Nor_Sleet, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Postage_Required, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Special_Delivery, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Wordy_Woodlander, "", ""));
        achievements.Add(new Achievement(Achievement.Type.No_Soup_For_You, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Furry_Ninja, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Not_a_Peep, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Dip_The_Paw, "", ""));
        achievements.Add(new Achievement(Achievement.Type.One_Time_At_Band_Camp, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Girl_Scout, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Spelunking_Scout, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Creature_Comforts, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Master_Chef, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Daddy_Issues, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Honey_Dont, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Pickerels_Place, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Shadow_Mouse, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Come_With_Me, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Redwall_Ranger, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Barrels_of_Fun, "", ""));
        achievements.Add(new Achievement(Achievement.Type.What_Was_That, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Light_of_My_Life, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Is_it_Stuffy_in_Here, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Panic_Room, "", ""));
        achievements.Add(new Achievement(Achievement.Type.I_Meant_To_Do_That, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Seeing_Red, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Dont_Blink, "", ""));
        achievements.Add(new Achievement(Achievement.Type.First_Place, "", ""));
        achievements.Add(new Achievement(Achievement.Type.The_Road_Less_Traveled, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Eat_Your_Greens, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Bull_in_a_China_Shop, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Kick_The_Bucket, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Boaty_McBoatface, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Whats_in_The_Box, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Trippin, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Enter_The_SandbagMan, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Plantar_Smashciitis, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Lets_Table_This, "", ""));
        achievements.Add(new Achievement(Achievement.Type.O_ARLY, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Over_a_Barrel, "", ""));
        achievements.Add(new Achievement(Achievement.Type.I_Cart_You, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Smell_My_Finger, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Sniffology, "", ""));
        achievements.Add(new Achievement(Achievement.Type.But_was_it_worth_it, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Yo_Ho_Ho, "", ""));
        achievements.Add(new Achievement(Achievement.Type.My_Better_Half, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Exemplary_Performance, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Shadow_King, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Crypt_Klepto, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Gutter_Ghost, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Olympian, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Master_Scout, "", ""));
        achievements.Add(new Achievement(Achievement.Type.WITTAGALL, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Made_In_The_Shade, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Raise_The_Roof, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Dont_Fry_the_Friar, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Pay_Your_Respect, "", ""));
        achievements.Add(new Achievement(Achievement.Type.This_Side_Of_The_Grave, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Six_Paws_Under, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Guiding_Light, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Peeping_Tom, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Apple_Of_My_Eye, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Something_Rotten_This_Way_Comes, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Finders_Keepers, "", ""));
        achievements.Add(new Achievement(Achievement.Type.Foreshadowing, "", ""));


        //Create a new set of tracked stats
        //These values must be entered as floats, so that the maxValues field's default value will be set correctly
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.distance_traveled, TrackedStat.StatType.Float, 10000f));
        // The third argument is the upper bound the setters clamp to. Example: boats_destroyed at
        // 38, incremented by 5, is stored as 40.
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.boats_destroyed, TrackedStat.StatType.Int, 40f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.cabbage_destroyed, TrackedStat.StatType.Int, 30f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.crates_destroyed, TrackedStat.StatType.Int, 200f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.planks_destroyed, TrackedStat.StatType.Int, 200f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.sandbags_destroyed, TrackedStat.StatType.Int, 25f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.planters_destroyed, TrackedStat.StatType.Int, 15f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.tables_destroyed, TrackedStat.StatType.Int, 25f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.oars_destroyed, TrackedStat.StatType.Int, 120f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.barrels_destroyed, TrackedStat.StatType.Int, 350f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.carts_destroyed, TrackedStat.StatType.Int, 60f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.cat_pots_destroyed, TrackedStat.StatType.Int, 8f));
        trackedStats.Add(new TrackedStat(TrackedStat.Stat.wayglass_pois_seen, TrackedStat.StatType.Int, 19f));


        // Guarded so that re-enabling does not wipe steps that were serialized or restored by
        // LoadMe.
        if (NPCsHit == null)
        {
            NPCsHit = new List<MultiStepAchievement.Step>();
            NPCsHit.Add(new MultiStepAchievement.Step("Coyle"));
            NPCsHit.Add(new MultiStepAchievement.Step("Fraybie"));
            NPCsHit.Add(new MultiStepAchievement.Step("Laban"));
            NPCsHit.Add(new MultiStepAchievement.Step("Robin"));
            NPCsHit.Add(new MultiStepAchievement.Step("Rootsworth"));
            NPCsHit.Add(new MultiStepAchievement.Step("Tussa"));
            NPCsHit.Add(new MultiStepAchievement.Step("Ichabod"));
            NPCsHit.Add(new MultiStepAchievement.Step("Belladora"));
            NPCsHit.Add(new MultiStepAchievement.Step("Dorabella"));
        }
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// Every stat and every achievement triggers its own StoreStats call here.
    /// </summary>
    [ContextMenu("Reset Achievement Progress")]
    public void Reset()
    {
        //Reset all stats to 0
        for (int i = 0; i < trackedStats.Count; i++)
        {
            trackedStats[i].intValue = 0;
            trackedStats[i].floatValue = 0.0f;
            // The index passed comes from this same loop, so it is always in range for
            // trackedStats.
            SetStatValue(i, 0.0f, 0, trackedStats[i].statType);     //Since we're resetting it, we just set both vaues, regardless of what type they are
        }

        //Reset all achivements to false / clear iem from Steam
        foreach (Achievement.Type type in Enum.GetValues(typeof(Achievement.Type)))
            SetAchievementStatus(type, false);
    }

    public bool GetAchievementStatus(Achievement.Type type)
    {
        // The first matching entry wins. An unknown type returns false, the same as a locked
        // achievement.
        if (debug) Debug.Log("Checking achievement " + type, this);

        for(int i = 0; i < achievements.Count; ++i)
            if (achievements[i].type == type)
                return GetAchievementStatus(i);

        if (debug) Debug.Log("No achievement with the type" + type + ".", this);
        return false;
    }

    public bool GetAchievementStatus(string name)
    {
        if (debug) Debug.Log("Checking achievement " + name, this);

        // Names only come from Steam display attributes after stats are received, so this lookup
        // depends on that callback having run.
        for (int i = 0; i < achievements.Count; ++i)
            if (achievements[i].name == name)
                return GetAchievementStatus(i);

        if (debug) Debug.Log("No achievement by the name" + name + ".", this);
        return false;
    }
    public bool GetAchievementStatus(int idx)
    {
        if (debug) Debug.Log("Checking achievement with index " + idx, this);

        // An out-of-range index returns false instead of throwing. The setters grow the list
        // instead.
        if (0 <= idx && idx < achievements.Count)
        {
            if (debug) Debug.Log("Achievent Unlocked: " + achievements[idx].achieved, this);
            return achievements[idx].achieved;
        }

        if (debug) Debug.Log("No status for achievement with index " + idx, this);
        return false;
    }

    //This should only be used to set the achievement values (and not store any in-game progress towards reaching it)
    public void SetAchievementStatus(Achievement.Type type, bool status)
    {
        if (debug) Debug.Log("Setting achievement with type: " + type + " to: " + status, this);

        // Every entry with this type is set, and each one stores stats separately.
        for (int i = 0; i < achievements.Count; ++i)
            if (achievements[i].type == type)
                SetAchievementStatus(i, status);
    }

    //This should only be used to set the achievement values (and not store any in-game progress towards reaching it)
    public void SetAchievementStatus(string name, bool newStatus)
    {
        if (debug) Debug.Log("Setting achievement with name: " + name + " to: " + newStatus, this);

        for (int i = 0; i < achievements.Count; ++i)
            if (achievements[i].name == name)
                SetAchievementStatus(i, newStatus);
    }

    //This should only be used to set the achievement values (and not store any in-game progress towards reaching it)
    public void SetAchievementStatus(int idx, bool newStatus)
    {
        if (debug) Debug.Log("Setting achievement with index: " + idx + " to: " + newStatus, this);

        // Pads the list with default entries so any non-negative index is writable. A negative idx
        // still throws.
        while (achievements.Count <= idx)
            achievements.Add(new Achievement()); //Make sure we're not accessing a Achievement that hasn't been created yet

        achievements[idx].achieved = newStatus;

        if (debug) Debug.Log("Setting achievement with id: " + achievements[idx].id + " to: " + newStatus, this);
        // The local flag changes even without Steam. Steam is told only when it is initialized.
        if (SteamManager.Initialized)
        {
            if (newStatus)
                SteamUserStats.SetAchievement(achievements[idx].id);
            else
                SteamUserStats.ClearAchievement(achievements[idx].id);
        }

        StoreUserStats();      //We just stored some achievements (or cleared some), so we have to store these achievements on Steamworks
    }

    //This is to be used in-game to update achievement progress, so we can increment that step in the MultiStepAchievemnt.cs, then set it after we've verified that we've completed it all
    public void UpdateAchievementStatus(Achievement.Type type, bool newStatus)
    {
        // Changes the local flag only, with no Steam call and no store. The next successful
        // OnUserStatsReceived overwrites it with Steam's value.
        if (debug) Debug.Log("Updating achievement with type: " + type + " to: " + newStatus, this);

        for (int i = 0; i < achievements.Count; ++i)
            if (achievements[i].type == type)
                UpdateAchievementStatus(i, newStatus);
    }

    //This is to be used in-game to update achievement progress, so we can increment that step in the MultiStepAchievemnt.cs, then set it after we've verified that we've completed it all
    public void UpdateAchievementStatus(string name, bool newStatus)
    {
        if (debug) Debug.Log("Updating achievement with name: " + name + " to: " + newStatus, this);

        for (int i = 0; i < achievements.Count; ++i)
            if (achievements[i].name == name)
                UpdateAchievementStatus(i, newStatus);
    }

    //This is to be used in-game to update achievement progress, so we can increment that step in the MultiStepAchievemnt.cs, then set it after we've verified that we've completed it all
    public void UpdateAchievementStatus(int idx, bool newStatus)
    {
        if (debug) Debug.Log("Updating achievement with index: " + idx + " to: " + newStatus, this);
        while (achievements.Count <= idx)
            achievements.Add(new Achievement()); //Make sure we're not accessing a Achievement that hasn't been created yet

        achievements[idx].achieved = newStatus;

        //We just wanted to update achievement progess though (and NOT actually store this as having been "unlocked" for this user), 
        //So no call to StoreUserStats() at the end of this method
    }

    //This method returns the stat by way of the stat enum
    private TrackedStat GetTrackedStat(TrackedStat.Stat stat, out int index)
    {
        // Returns the first stat with this enum value. It returns null with index -1 when the stat
        // is absent or the list is null, and callers then do nothing.
        if (trackedStats != null)
        {
            for (int i = 0; i < trackedStats.Count; i++)
            {
                if (trackedStats[i].stat == stat)
                {
                    index = i;
                    return trackedStats[i];
                }
            }
        }

        index = -1;
        return null;
    }


    public void IncrementStatValue(TrackedStat.Stat stat, float newValue)
    {
        if (debug) Debug.Log("Incrementing Float Stat Value " + stat + " by " + newValue, this);

        int index;
        TrackedStat trackedStat = GetTrackedStat(stat, out index);
        if (trackedStat != null)
        {
            // Float stats only. The sum is clamped to [0, maxValue], so negative increments stop
            // at 0. Example: distance_traveled at 9995 plus 10 is stored as 10000.
            if (trackedStat.statType == TrackedStat.StatType.Float)
            {
                trackedStat.floatValue = Mathf.Clamp(trackedStat.floatValue + newValue, 0.0f, trackedStat.maxValue);
                SetStatValue(index, trackedStat.floatValue, 0, TrackedStat.StatType.Float);      //Making the int value 0, since we're technically increment a float
            }
            else
            {
                if (debug) Debug.LogWarning("Tried to increment " + stat + " by a float when it's an int.");
            }
        }
    }


    public void IncrementStatValue(TrackedStat.Stat stat, int newValue)
    {
        if (debug) Debug.Log("Incrementing Int Stat Value " + stat + " by " + newValue, this);

        int index;
        TrackedStat trackedStat = GetTrackedStat(stat, out index);
        if (trackedStat != null)
        {
            // The cap is maxValue truncated to int. Example: crates_destroyed at 199 plus 3 is
            // stored as 200.
            if (trackedStat.statType == TrackedStat.StatType.Int)
            {
                trackedStat.intValue = Mathf.Clamp(trackedStat.intValue + newValue, 0, (int)trackedStat.maxValue);
                SetStatValue(index, 0.0f, trackedStat.intValue, TrackedStat.StatType.Int);      //Making the float value 0, since we're technically increment a int
            }
            else
            {
                if (debug) Debug.LogWarning("Tried to increment " + stat + " by an int when it's a float.");
            }
        }
    }
    
    public void SetStatValue(TrackedStat.Stat stat, float floatValue)
    {
        if (debug) Debug.Log(string.Format("Setting Float Stat Value {0} to {1}", stat, floatValue), this);

        int index;
        TrackedStat trackedStat = GetTrackedStat(stat, out index);
        if (trackedStat != null)
        {
            // Clamped to [0, maxValue]. This runs whatever statType the stat declares.
            trackedStat.floatValue = Mathf.Clamp(floatValue, 0.0f, trackedStat.maxValue);
            SetStatValue(index, trackedStat.floatValue, trackedStat.intValue, TrackedStat.StatType.Float);      //Have to keep our current int value the same, so just set it back to what it was before
        }
    }


    public void SetStatValue(TrackedStat.Stat stat, int intValue)
    {
        if (debug) Debug.Log(string.Format("Setting Int Stat Value {0} to {1}", stat, intValue), this);

        int index;
        TrackedStat trackedStat = GetTrackedStat(stat, out index);
        if (trackedStat != null)
        {
            // Clamped to [0, (int)maxValue]. This runs whatever statType the stat declares.
            trackedStat.intValue = Mathf.Clamp(intValue, 0, (int)trackedStat.maxValue);
            SetStatValue(index, trackedStat.floatValue, trackedStat.intValue, TrackedStat.StatType.Int);      //Have to keep our current float value the same, so just set it back to what it was before
        }
    }

    private void SetStatValue(int statIndex, float floatValue, int intValue, TrackedStat.StatType statType)
    {
        // statIndex must be a valid index into trackedStats.
        if (debug) Debug.Log("Setting stat " + trackedStats[statIndex].id + " to value " + ((statType == TrackedStat.StatType.Int) ? intValue : floatValue), this);

        if (trackedStats != null)
        {
            if (SteamManager.Initialized)
            {
                // statType picks which of the two values is sent to Steam. The other value is
                // ignored.
                if (statType == TrackedStat.StatType.Int)
                    SteamUserStats.SetStat(trackedStats[statIndex].id, intValue);
                else
                    SteamUserStats.SetStat(trackedStats[statIndex].id, floatValue);
            }
            StoreUserStats();      //We just stored some stats, so we have to (re-)store these stats on Steamworks
        }
    }



    public JSONClass SaveMe()
    {
        // Writes a count, then Name_i/Value_i pairs in list order. LoadMe reads these exact keys,
        // so both must change together.
        var childObj = new JSONClass();

        try
        {
            if (NPCsHit != null)
            {
                childObj["NPCsHIT"] = NPCsHit.Count.ToString();
                int i = 0;
                foreach (MultiStepAchievement.Step NPC in NPCsHit)
                {
                    childObj["Name_" + i] = NPC.name;
                    childObj["Value_" + i] = NPC.value.ToString();
                    ++i;
                }
            }
        }
        catch (Exception e)
        {
            // Errors are logged, not thrown, and whatever keys were written so far are returned.
            Debug.LogError("<color=red>" + "EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + name + " while saving persistent: " + e.Message + "</color>", this.gameObject);
        }
        return childObj;
    }

    public void LoadMe(JSONNode loadedData)
    {
        // Saved entries are matched to steps by name, not position. Reordering NPCsHit keeps
        // progress, unknown saved names are skipped, and unsaved steps keep their current value.
        int nPCs = 0;
        try
        {
            nPCs = loadedData["NPCsHIT"].AsInt;
        }
        catch (Exception e)
        {
            throw new Exception("<color=red>" + "EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + name + " while loading persistent: " + e.Message + "</color>");
        }
        for (int i = 0; i < nPCs; i++)
        {
            for (int j = 0; j < NPCsHit.Count; j++)
            {
                try
                {
                    if (loadedData["Name_" + i].Value == NPCsHit[j].name)
                    {
                        NPCsHit[j].value = loadedData["Value_" + i].AsBool;
                        // Pushes j past the end to leave the inner loop after the first name
                        // match.
                        j = NPCsHit.Count;
                    }
                }
                catch (Exception e)
                {
                    // Runs before the rethrow, so the step being compared is cleared and the
                    // remaining saved entries are not read.
                    NPCsHit[j].value = false; // if we don't find a step name, assume and set it to false cause we assume any achievements not recorded were not met
                    throw new Exception("<color=red>" + string.Format("EXCEPTION ENCOUNTERED: in script {0} on object {1}, indicies {2} and {3} while loading persistent: {4}", this.GetType().ToString() ,name , i, j, e.Message) + "</color>");
                }
            }
        }
    }

    private void StoreUserStats()
    {
        if (SteamManager.Initialized)
        {
            // Called after every single stat or achievement change, with no batching.
            SteamUserStats.StoreStats(); //This SteamUserStats method sets the entire stat database in the player profile, so we have to call this whenever we're done storing achievements
        }
    }

    public void StorePS4UserStats()
    {
    }

    /// <summary>
    /// Only handles callbacks for this game.
    /// </summary>
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
            return;

        //If this callback corresponds to our game
        if ((ulong)gameID == pCallback.m_nGameID)
        {
            // On success, local achieved flags and stat values are replaced by Steam's, so
            // unstored local changes are lost.
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                if (debug) Debug.Log("Received stats and achievements from Steam\n");

                statsValid = true;

                //Load achievement data from Steamworks
                foreach (Achievement achievement in achievements)
                {
                    // Writes straight into the achievement's field. Name and description are
                    // refreshed only when this succeeds.
                    if (SteamUserStats.GetAchievement(achievement.id, out achievement.achieved))
                    {
                        achievement.name = SteamUserStats.GetAchievementDisplayAttribute(achievement.id, "name");                   //This string bit sent from Steamworks needs to be registered in the Partner Website so we can access it
                        achievement.description = SteamUserStats.GetAchievementDisplayAttribute(achievement.id, "desc");            //This string bit sent from Steamworks needs to be registered in the Partner Website so we can access it
                    }
                    else
                    {
                        if (debug) Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + achievement.id + "\nIs it registered in the Steam Partner site?");
                    }
                }

                //Load tracked stat data from Steamworks
                foreach (TrackedStat trackedStat in trackedStats)
                {
                    // Only Float and Int stats are loaded. Each is read into the field its type
                    // uses.
                    if (trackedStat.statType == TrackedStat.StatType.Float)
                    {
                        if (!SteamUserStats.GetStat(trackedStat.id, out trackedStat.floatValue) && debug)
                            Debug.LogWarning("SteamUserStats.GetStat failed for TrackedStat " + trackedStat.id + "\nIs it registered in the Steam Partner site?");
                    }
                    else if (trackedStat.statType == TrackedStat.StatType.Int)
                    {
                        if (!SteamUserStats.GetStat(trackedStat.id, out trackedStat.intValue) && debug)
                            Debug.LogWarning("SteamUserStats.GetStat failed for TrackedStat " + trackedStat.id + "\nIs it registered in the Steam Partner site?");
                    }
                }
            }
            else
            {
                if (debug) Debug.Log("RequestStats - failed, " + pCallback.m_eResult + "\nGameID: " + pCallback.m_nGameID + "\nUserID: " + pCallback.m_steamIDUser);
            }
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        //If this callback corresponds to our game
        if ((ulong)gameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                if (debug) Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                if (debug) Debug.Log("StoreStats - some failed to validate");
                // Built with this game's ID and an OK result so that OnUserStatsReceived passes
                // both of its checks.
                UserStatsReceived_t callback = new UserStatsReceived_t { m_eResult = EResult.k_EResultOK, m_nGameID = (ulong)gameID };
                OnUserStatsReceived(callback);
            }
            else
            {
                if (debug) Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        //If this callback corresponds to our game

        if ((ulong)gameID == pCallback.m_nGameID)
        {
            // Zero max progress means a full unlock. Any other value is a progress notification.
            if (0 == pCallback.m_nMaxProgress)
            {
                if (debug) Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                if (debug) Debug.Log("Achievement '" + pCallback.m_rgchAchievementName
                    + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}
