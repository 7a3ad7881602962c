/*
 * Serializable records for Inspector setup: one maps a scene to its next scene, and the other
 * gives a name a loading image, chapter title and sound group.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


[System.Serializable]
public class SceneCompletionAssociation{
	public string scene;
	public string nextScene;
	public bool nextSceneAssetBundle;
}

[System.Serializable]
public class LoadingImageAssociation{
	public string name;
	public string imageName;
	public string chapterTitle;
	[DarkTonic.MasterAudio.SoundGroup]
	public string soundGroup;
}
