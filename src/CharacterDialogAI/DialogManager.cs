/*
 * Serializable record that links a scene name to its dialog path and per-character ink assets.
 */
using UnityEngine;

[System.Serializable]
public class SceneInkDialogAssociation
{
    public string scene;
    public string dialogPath;
    public TextAsset defaultInk;
    public TextAsset sophiaInk;
    public TextAsset liamInk;
}
