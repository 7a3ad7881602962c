/*
 * Holds a PlayerAIGroupMember reference that is assigned in the Inspector.
 */
using UnityEngine;

public class GroupWithWayglass : MonoBehaviour
{
    public PlayerAIGroupMember myGroupScript;

}
