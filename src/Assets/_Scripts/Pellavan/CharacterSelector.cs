/*
 * Switches which of two characters the player controls. On Start both player movement components
 * are registered with PlayerManager. When PlayerManager reports the chosen character, that
 * character's refugee object is hidden and its player object shown, and the other pair is set the
 * opposite way. Afterwards the selection camera and the spouse scent object are turned off.
 */
using UnityEngine;

public class CharacterSelector : MonoBehaviour
{
    public Refugee_AI liamRefugee;
    public PlayerMovement_Base liamPlayer;

    public Refugee_AI sophiaRefugee;
    public PlayerMovement_Base sophiaPlayer;

    public Cinemachine.CinemachineVirtualCamera selectionCamera;

    [Tooltip ("Temporary spouse scent game object to be turned off on character selection.")]
    public GameObject spouseScents;

    void OnEnable ()
    {
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
    }

    void OnDisable ()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    void PlayerManager_playerCharacterSet (PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        SetPlayerCharacter (character);
    }

    // Use this for initialization
    void Start ()
    {
        // Registration happens in Start, so PlayerManager's singleton must be reachable by then.
        Singleton<PlayerManager>.instance.RegisterPlayableCharacter (sophiaPlayer);
        Singleton<PlayerManager>.instance.RegisterPlayableCharacter (liamPlayer);
    }

    void SetPlayerCharacter (PlayerManager.Character character)
    {
        // Any value other than Liam falls to the Sophia branch.
        if (character == PlayerManager.Character.Liam)
        {
            // Only the chosen pair is null-checked. The other pair's fields are used directly and
            // must be assigned.
            if (liamPlayer != null && liamRefugee != null)
            {
                //need to copy over relevent information from the Refugee to the player
                CopyAnimatorInfo(liamPlayer.myPlayerAnimation.myAnimator, liamRefugee.myAnimator);

                // After the swap exactly one object of each pair is active.
                liamRefugee.gameObject.SetActive(false);
                liamPlayer.gameObject.SetActive(true);

                sophiaRefugee.gameObject.SetActive(true);
                sophiaPlayer.gameObject.SetActive(false);
            }
        }
        else
        {
            if (sophiaPlayer != null && sophiaRefugee != null)
            {
                //need to copy over relevent information from the Refugee to the player
                CopyAnimatorInfo(sophiaPlayer.myPlayerAnimation.myAnimator, sophiaRefugee.myAnimator);

                liamRefugee.gameObject.SetActive(true);
                liamPlayer.gameObject.SetActive(false);

                sophiaRefugee.gameObject.SetActive(false);
                sophiaPlayer.gameObject.SetActive(true);
            }
        }

        // This runs for either character, even if a null check above skipped the swap.
        if (selectionCamera != null)
        {
            selectionCamera.gameObject.SetActive (false);
        }

        if (spouseScents != null)
        {
            spouseScents.SetActive(false);
        }
    }

    /// <summary>
    /// Makes `to` play the state `from` is in on layer 0, at the same normalized time. Nothing
    /// happens if either Animator is null.
    /// </summary>
    void CopyAnimatorInfo(Animator from, Animator to)
    {
        if (from != null && to != null)
        {
            to.Play (from.GetCurrentAnimatorStateInfo (0).shortNameHash, 0, from.GetCurrentAnimatorStateInfo (0).normalizedTime);
        }
    }

}
