/*
 * Shows the local PlayerPrefs string stored under saveKey after a fixed heading; a missing key
 * shows the heading alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadSavedPrefToText : MonoBehaviour
{
    public string saveKey;
    public Text textBox;

    public void LoadInputData()
    {
        textBox.text = "LOCAL DATA LOAD:\n" + PlayerPrefs.GetString(saveKey);
    }
}
