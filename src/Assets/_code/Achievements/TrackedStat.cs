using System;
using UnityEngine;

/// <summary>
/// A (persistent) complex value we track during gameplay
/// can be used in the game's save file to track various stats
/// </summary>
[ Serializable ]
public class TrackedStat {
    [ Serializable ]
    public enum Stat {
        none,
        distance_traveled,
        boats_destroyed,
        cabbage_destroyed,
        crates_destroyed,
        planks_destroyed,
        sandbags_destroyed,
        planters_destroyed,
        tables_destroyed,
        oars_destroyed,
        barrels_destroyed,
        carts_destroyed,
        cat_pots_destroyed,
        wayglass_pois_seen
    };
    /// <summary>
    /// Indexed by the Stat's integer value, so entries must stay in the same order as the enum.
    /// Adding a stat needs an entry in both.
    /// </summary>
    static string[] trackedStatIDs = new string[] { "none", "distance_traveled", "boats_destroyed", "cabbage_destroyed", "crates_destroyed", "planks_destroyed", "sandbags_destroyed", "plants_destroyed", "tables_destroyed", "oars_destroyed", "barrels_destroyed", "carts_destroyed", "cat_pots_destroyed", "wayglass_pois_seen" };

    public static string GetTrackedStatIDFromEnum( Stat theEnum ) {
        // This ID string is what identifies the stat, not the enum name.
        return trackedStatIDs[ (int)theEnum ];
    }

    [ Serializable ]
    public enum StatType {
        Float,
        Int
    };

    public Stat stat;               // the type of stat we are tracking
    public StatType statType;       // the value of the stat; Int, Float, etc.

    public int intValue;            // value of this stat; used when stat type is an Int
    public float floatValue;        // value of this stat; used when stat type is a Float

    public float maxValue;          // the maximum this value can be
    public string id {
        get { return GetTrackedStatIDFromEnum( stat ); }
    }

    /// <summary>
    /// statType is left at its default, Float, and maxValue at 0.
    /// </summary>
    public TrackedStat() {
        this.stat = Stat.none;
        this.intValue = 0;
        this.floatValue = 0;
    }

    public TrackedStat( Stat type, StatType newStatType, float maxValue ) {
        this.stat = type;
        this.statType = newStatType;
        this.intValue = 0;
        this.floatValue = 0;
        this.maxValue = maxValue;
    }

    public override string ToString() {
        return "Stat: " + stat + ", int Value: " + intValue + ", float Value: " + floatValue + ", type: " + statType;
    }

    public void PrintMe() {
        Debug.Log( ToString() );
    }
}
