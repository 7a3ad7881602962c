/*
 * Spawns scentObject at this object's position every timeBetweenMarkers seconds, rotated to match
 * the current wind. The wind is found when SetScene.set reports a scene name. Nothing spawns until
 * an object tagged "MainWind" is found in that scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScentTrail : MonoBehaviour
{
    public GameObject scentObject;

    public float timeBetweenMarkers = 5.0f;
    public float timeElapsed;

    public Transform currentWind;

    private void OnEnable()
    {
        SetScene.set += SetScene_set;
    }
    private void OnDisable()
    {
        SetScene.set -= SetScene_set;
    }
    private void SetScene_set(string sceneName)
    {
        // Cleared first so a scene without wind stops spawning; if several wind objects match, the
        // last one found is used.
        currentWind = null;
        GameObject[] windObjects = GameObject.FindGameObjectsWithTag("MainWind");
        foreach (GameObject g in windObjects)
        {
            if (g.scene == SceneManager.GetSceneByName(sceneName))
            {
                currentWind = g.transform;
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        timeElapsed = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if(currentWind != null)
        {
            timeElapsed += Time.deltaTime;

            if (timeElapsed > timeBetweenMarkers)
            {
                // Resets to 0 instead of subtracting, so time past the interval is dropped.
                timeElapsed = 0;
                Instantiate(scentObject, transform.position, currentWind.rotation);
            }
        }
    }
}
