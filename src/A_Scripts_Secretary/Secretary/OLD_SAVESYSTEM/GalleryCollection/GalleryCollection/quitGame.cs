/*
 * Exposes Application.Quit as a public method that UI events can call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class quitGame : MonoBehaviour {
	

public void Quit(){


    Application.Quit();

}

}
