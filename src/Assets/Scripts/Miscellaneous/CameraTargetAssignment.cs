/*
 * Points a Cinemachine virtual camera at the player. It sets Follow to the player's transform and
 * LookAt to a named child bone, or to the player itself. If no player exists yet, Look subscribes
 * to the character-set event and tries again when a character is set.
 */
using Cinemachine;
using UnityEngine;

public class CameraTargetAssignment : MonoBehaviour
{
    public string boneName;
    public CinemachineVirtualCamera myCamera;
    public bool doItNow;
    public bool lookAtIsFollow = true;


    public void OnDisable()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        Look();
    }

    private void Awake()
    {
        // Look is deferred to the first Update rather than run here.
        doItNow = true;
    }

    public void Update()
    {
        if(doItNow == true) //Look needs to happen after the player spawns
        {
            Look();
            doItNow = false;
        }
    }

    [ContextMenu("Look at Player")]
    public void Look()
    {
        if (myCamera != null)
        {
            if (Singleton<PlayerManager>.instance.player != null)
            {
                AssignTargets(Singleton<PlayerManager>.instance.player.transform);                

                // If Follow is still empty, the first active object tagged Player is used instead.
                if (myCamera.Follow == null)
                {
                    GameObject[] player = GameObject.FindGameObjectsWithTag("Player");
                    if (player.Length != 0)
                    {
                        for (int i = 0; i < player.Length; ++i)
                        {
                            if (player[i].activeInHierarchy)
                            {
                                AssignTargets(player[i].transform);
                                break;
                            }
                        }
                    }
                }
                else if (myCamera.LookAt == null)
                {
                    AssignTargets(myCamera.Follow);
                }

                // Once a player is found, the subscription is removed so later character changes
                // don't retarget the camera through this path.
                PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
            }
            else
            {
                PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
            }
        }
    }

    /// <summary>
    /// Follow is always set. LookAt changes only when lookAtIsFollow is set. With a bone name, only
    /// direct children are searched, and LookAt keeps its old value when none matches. With no bone
    /// name, or a null target, LookAt becomes the target itself.
    /// </summary>
    private void AssignTargets(Transform target)
    {
        myCamera.Follow = target;
        if (lookAtIsFollow)
        {
            if (target != null && boneName != "")
            {
                Transform child = null;
                for (int i = 0; i < target.childCount; ++i)
                {
                    child = target.GetChild(i);
                    if (child != null && child.name == boneName)
                    {
                        myCamera.LookAt = child;
                        return;
                    }
                }
            }
            else
            {
                myCamera.LookAt = target;
            }
        }
    }
}
