/*
 * Applies a list of rank changes through RankManager when activated, each naming a player, a piece
 * of gear and a rank, then refreshes gear once.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RankChange
{
    /// <summary>
    /// Inspector label only, rebuilt by OnValidate as player, gear and rank joined with spaces.
    /// </summary>
    [HideInInspector] public string name;

    public PlayerManager.Character player;

    public enum Gear { Coat, Satchel, WayglassRing, WayglassLens, Slingshot, Hat }
    public Gear gear;

    public RankManager.PlayerRank rank;

    public RankChange(PlayerManager.Character player, Gear gear, RankManager.PlayerRank rank)
    {
        this.player = player;
        this.gear = gear;
        this.rank = rank;
    }
}

public class UpdateGear : Activatable
{
    public List<RankChange> gearToSet;

    void Start()
    {
        if(gearToSet == null)
            gearToSet = new List<RankChange>();
    }

    public void ChangeGear(List<RankChange> newRanks)
    {
        // Stores the given list itself, so later changes the caller makes to it show up here.
        gearToSet = newRanks;
    }

    protected override void VirtualActivate()
    {
        if(debug)
            Debug.Log("Updating Gear", this);

        // With no RankManager instance, nothing is applied.
        if(null != Singleton<RankManager>.instance)
        {
            for(int i = 0; i < gearToSet.Count; i++)
            {
                if(debug)
                    Debug.Log("Player: " + gearToSet[i].player + " Gear: "+ gearToSet[i].gear + " Rank: " + gearToSet[i].rank);

                Singleton<RankManager>.instance.SetValue(gearToSet[i]);
            }

            // UpdateGear runs once after all values are set, not once per change.
            Singleton<RankManager>.instance.UpdateGear();
        }
    }

    private void OnValidate() {
        for(int i = 0; i < gearToSet.Count; i++)
        {
            gearToSet[i].name = gearToSet[i].player + " " + gearToSet[i].gear + " " + gearToSet[i].rank;
        }
    }
}
