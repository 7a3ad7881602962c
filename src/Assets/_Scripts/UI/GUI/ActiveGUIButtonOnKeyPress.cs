/*
 * Each frame, clicks pressMe when theKey went down during that frame, using the legacy Input
 * class.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveGUIButtonOnKeyPress : MonoBehaviour
{
    //! Public Members
    public KeyCode theKey;
    public Button pressMe;

    //! Initialization
	void Start () 
    {
	
	}

    //! Update
    void Update()
    {
        if (Input.GetKeyDown(theKey))
        {
            pressMe.onClick.Invoke();
        }
    }

}
