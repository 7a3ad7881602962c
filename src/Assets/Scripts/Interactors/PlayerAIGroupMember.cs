using UnityEngine;

// Marks a refugee's grouping trigger ("AIGroupObject"): tells the player's detectors and wayglass which refugee it belongs to.
public class PlayerAIGroupMember : MonoBehaviour
{
    public Refugee_AI myRefugee;

    private void Awake()
    {
        if (myRefugee == null)
        {
            myRefugee = GetComponentInParent<Refugee_AI>();
        }
    }
}
