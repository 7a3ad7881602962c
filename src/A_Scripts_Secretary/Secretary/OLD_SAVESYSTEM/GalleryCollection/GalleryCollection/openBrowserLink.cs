/*
 * Opens a given URL with Application.OpenURL, callable from UI events.
 */
using UnityEngine;

public class openBrowserLink : MonoBehaviour {




    public void loadSetURL(string newURL){


        Application.OpenURL(newURL);

        Debug.Log("is this working?");


    }


}
