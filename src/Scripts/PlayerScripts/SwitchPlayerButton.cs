/*
 * Switches the active character between Liam and Sophia through PlayerManager and keeps the
 * button's child Text showing the current character. Any character other than Liam switches to
 * Liam.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchPlayerButton : MonoBehaviour
{

    public Button myButton;
	void OnEnable () 
    {
        // The label is refreshed each time the button is enabled.
        myButton.GetComponentInChildren<Text>().text = "Playing As: " + Singleton<PlayerManager>.instance.playerCharacter.ToString();
	}
    public void SwitchPlayer()
    {
        if(Singleton<PlayerManager>.instance.playerCharacter == PlayerManager.Character.Liam)
        {
            Singleton<PlayerManager>.instance.ExternalPlayerSet(PlayerManager.Character.Sophia);
        }
        else
        {
            Singleton<PlayerManager>.instance.ExternalPlayerSet(PlayerManager.Character.Liam);
        }
        myButton.GetComponentInChildren<Text>().text = "Playing As: " + Singleton<PlayerManager>.instance.playerCharacter.ToString();
    }
}
