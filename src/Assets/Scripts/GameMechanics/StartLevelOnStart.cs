/*
 * Calls LevelStart on the level manager once, when this component first starts.
 */
using UnityEngine;

public class StartLevelOnStart : MonoBehaviour
{
    void Start()
    {
        Singleton<LevelManager>.instance.LevelStart();
    }
}
