/*
 * Activates myActivatables when the active scene switches to the scene holding this object and
 * every name in requiredLevelFlags reads true from LevelManager; an empty flag list always passes.
 * The handler is registered with SceneManager.activeSceneChanged only while this component is
 * enabled. numTriggers limits repeats: a negative value means unlimited, a positive value counts
 * down, and 0 stops further activations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ActivateActivatableOnSceneLoad : MonoBehaviour {

    public bool debug;

    public int numTriggers = -1;

    public List<Activatable> myActivatables;

    public List<string> requiredLevelFlags;

    void ActivateActivatables() {

        if (debug) {
            Debug.Log("ActivateActivatableOnTrigger.ActivateActivatables()", this);
        }

        if(numTriggers != 0) {

            foreach(Activatable a in myActivatables) {

                if(a != null) {
                    a.Activate();
                }
            }
        }

        if(numTriggers > 0) {
            numTriggers--;
        }
    }

    void OnEnable() {

        SceneManager.activeSceneChanged += ActiveSceneChanged;
    }

    void OnDisable() {

        SceneManager.activeSceneChanged -= ActiveSceneChanged;
    }

    void ActiveSceneChanged(Scene oldScene, Scene newScene) {

        if(gameObject.scene == newScene && CanActivate()) {
            ActivateActivatables();
        }
    }

    bool CanActivate() {

        bool canActivate = true;

        foreach(string levelFlag in requiredLevelFlags) {

            if(!Singleton<LevelManager>.instance.GetLevelFlagAsBool(levelFlag)) {
                canActivate = false;
                break;
            }
        }

        return canActivate;
    }
}
