/*
 * On activation, makes lootStash the rat's loot stash; rat must be assigned.
 */
using UnityEngine;

public class SetRatAILootStash : Activatable
{
    public Rat_AI rat;

    public AITarget lootStash;

    protected override void VirtualActivate()
    {
        rat.lootStash = lootStash;
    }
}
