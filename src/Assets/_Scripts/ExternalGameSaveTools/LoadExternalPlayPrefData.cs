/*
 * Debug helper that initialises the external loader in Start, then, when LoadPlayerPrefData is
 * called, shows the saved pref text for the configured company, product and key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadExternalPlayPrefData : MonoBehaviour {
    public string company;
    public string product;
    public string keyName;
    public Text displayData;

    public void LoadPlayerPrefData (){

        displayData.text =  ExternalLoader.WindowsExternalSaveLoader.LoadSavedPlayerPref(
            company, 
            product,
            keyName);

    }

	void Start () {
        ExternalLoader.WindowsExternalSaveLoader.Init();
    }
	
	void Update () {
	    
	}
}
