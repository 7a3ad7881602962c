using UnityEngine;

// this class exists only to test my rat incap stuff.
public class RatTrap_Incapacitate_RatAITest : RatTrap_Incapacitate
{
    public GameObject indicator;

    /// <summary>
    /// The indicator mirrors the readied state.
    /// </summary>
    public override void ReadyTrap()
    {
        base.ReadyTrap();
        if (indicator != null)
            indicator.SetActive(true);
    }

    /// <summary>
    /// Unlike the base, this unreadies even when alwaysReady is set, and it leaves the animator's
    /// Ready bool unchanged.
    /// </summary>
    public override void UnreadyTrap()
    {
        readied = false;
        if (indicator != null)
            indicator.SetActive(false);
    }
}
