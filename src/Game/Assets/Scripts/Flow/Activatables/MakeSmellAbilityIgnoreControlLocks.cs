/*
 * Tracks the current player's Smell component and, on activation, sets or flips its
 * ignoreControlLock flag according to the chosen activation type. The reference is refreshed
 * whenever the player manager announces a new character, and it is also filled at enable time if
 * the manager is already initialised.
 */
using UnityEngine;

public class MakeSmellAbilityIgnoreControlLocks : Activatable
{
    public Smell mySmell;
    public SetObjectActiveStatus.Type myActivationType;

    /// <summary>
    /// Fetches the Smell immediately when the manager is already up; the subscription below catches
    /// every later character change. base.OnEnable is not called.
    /// </summary>
    protected override void OnEnable()
    {
        if (PlayerManager.instance_Initialised)
        {
            SetSmellAbility(PlayerManager.instance.playerCharacter, PlayerManager.instance.playerMovement);
        }

        PlayerManager.playerCharacterSet += SetSmellAbility;
    }

    /// <summary>
    /// The character argument is unused; a null movement keeps the previous Smell reference.
    /// </summary>
    private void SetSmellAbility(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        if (playerMovement != null)
        {
            mySmell = playerMovement.gameObject.GetComponent<Smell>();
        }
    }

    protected override void OnDisable()
    {
        PlayerManager.playerCharacterSet -= SetSmellAbility;
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (mySmell != null)
        {
            // Toggle flips the flag, SetActive forces it true and SetInactive forces it false;
            // other enum values leave it unchanged.
            switch (myActivationType)
            {
                case SetObjectActiveStatus.Type.Toggle:
                    mySmell.ignoreControlLock = !mySmell.ignoreControlLock;
                    break;
                case SetObjectActiveStatus.Type.SetActive:
                    mySmell.ignoreControlLock = true;
                    break;
                case SetObjectActiveStatus.Type.SetInactive:
                    mySmell.ignoreControlLock = false;
                    break;
            }
        }
        else
        {
            // Reached when no character with a Smell component has been set yet.
            Debug.LogWarning("No Smell component!");
        }
    }
}
