/*
 * Each frame, a key-down of myKey tries the activatables.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class KeyPressActivator : Activator
{
    public KeyCode myKey;


    private void Update()
    {
        if (Input.GetKeyDown(myKey))
        {
            TryActivateActivatables();
        }
    }
}
