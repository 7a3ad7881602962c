/*
 * Serializable pairing of popup text with its journal popup type.
 */
using UnityEngine;

[System.Serializable]
public class PopupInfo {
	public string text;
    public JournalManager.PopupType type;
}
