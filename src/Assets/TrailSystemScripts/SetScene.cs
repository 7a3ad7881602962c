using UnityEngine;

// Announces the scene that has started, so that scene-wide objects (e.g. ScentTrail's wind) can find their scene's objects.
public class SetScene : MonoBehaviour
{
    public delegate void SceneSet(string sceneName);
    public static event SceneSet set;

    private void Start()
    {
        if (set != null)
        {
            set(gameObject.scene.name);
        }
    }
}
