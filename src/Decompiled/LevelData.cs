/*
 * Holds one level's name, scene name, completion and unlock state and a save-spot marker; the two
 * state flags are serialized through private backing fields.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelData
{
	public string name;

	public string sceneName;

	[SerializeField]
	private bool _completed;

	[SerializeField]
	private bool _unlocked;

	public bool currentSaveSpot;

	public bool completed
	{
		get
		{
			return _completed;
		}
		set
		{
			_completed = value;
		}
	}

	public bool unlocked
	{
		get
		{
			return _unlocked;
		}
		set
		{
			_unlocked = value;
		}
	}
}
