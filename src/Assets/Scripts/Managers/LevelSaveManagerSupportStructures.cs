/*
 * Par and best times for one scene; bestTime starts at -1.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LevelTimeRecord {
    // scene name
    public string sceneName;

    public float parTime;
    public float bestTime = -1;
}
