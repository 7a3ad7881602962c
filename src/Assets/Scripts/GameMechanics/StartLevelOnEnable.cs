/*
 * Calls LevelStart on the level manager every time this component is enabled.
 */
using UnityEngine;

public class StartLevelOnEnable : MonoBehaviour
{
    void OnEnable()
    {
        Singleton<LevelManager>.instance.LevelStart();
    }
}
