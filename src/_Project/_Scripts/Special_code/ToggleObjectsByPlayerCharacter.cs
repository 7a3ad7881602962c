/*
 * Sets a list of objects active or inactive depending on which player character is chosen. While
 * enabled, changes arrive through the PlayerManager.playerCharacterSet event. Start applies the
 * current character once if the PlayerManager singleton is ready with a valid player.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleObjectsByPlayerCharacter : MonoBehaviour {

    public PlayerManager.Character desiredCharacter;
    public bool desiredActiveState = true;

    public List<GameObject> myGameObjects;

    void OnEnable() {
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
    }

    void OnDisable() {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement) {
        UpdateStatus(character);
    }

    // Use this for initialization
    void Start() {
        if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer) {
            UpdateStatus(PlayerManager.instance.playerCharacter);
        }
    }

    void UpdateStatus(PlayerManager.Character currentCharacter) {
        foreach (GameObject go in myGameObjects) {
            // The matching character gets desiredActiveState, and any other character gets the
            // opposite.
            go.SetActive(currentCharacter == desiredCharacter ? desiredActiveState : !desiredActiveState);
        }
    }
}
