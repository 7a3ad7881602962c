/*
 * Records the physics collision and trigger contacts of this object and can log each event or
 * pause the editor on it. Each of the four event kinds has its own flag set. For each kind, the
 * enter and exit lists are an unbounded history that keeps duplicates. The current lists keep each
 * transform once while it is in contact and drop it on exit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DebugCollisionEvents : MonoBehaviour
{

	/// <summary>
	/// Flags allow combining: a value of 3 both logs and pauses, and 0 does neither.
	/// </summary>
	[Flags]
	public enum DebugTypes
	{
		LogDebug = 1,
		Pause = 2
	}

	public DebugTypes collisionEnterDebugType;
	public DebugTypes collisionExitDebugType;
	public DebugTypes triggerEnterDebugType;
	public DebugTypes triggerExitDebugType;

	public List<Transform> currentCollisions;
	public List<Transform> collisionEnters;
	public List<Transform> collisionExits;
	
	public List<Transform> currentTriggers;
	public List<Transform> triggerEnters;
	public List<Transform> triggerExits;

	// Use this for initialization
	void Start ()
	{
		// Replaces any lists assigned in the Inspector, so recording always starts empty.
		currentCollisions = new List<Transform>();
		collisionEnters = new List<Transform>();
		collisionExits = new List<Transform>();
		
		currentTriggers = new List<Transform>();
		triggerEnters = new List<Transform>();
		triggerExits = new List<Transform>();
	}

	void OnCollisionEnter(Collision collision)
	{
		if (this.collisionEnterDebugType.HasFlag(DebugTypes.LogDebug))
			Debug.Log("CollisionDetection.OnCollisionEnter(" + collision.transform.name + ")", this);
		// Every enter is appended, even for a transform already present, so this list grows for as
		// long as the object lives.
		this.collisionEnters.Add(collision.transform);
		if (!this.currentCollisions.Contains(collision.transform))
			this.currentCollisions.Add(collision.transform);
		if (this.collisionEnterDebugType.HasFlag(DebugTypes.Pause))
			Debug.Break();
	}

	void OnCollisionExit(Collision collision)
	{
		if (this.collisionExitDebugType.HasFlag(DebugTypes.LogDebug))
			Debug.Log("CollisionDetection.OnCollisionExit(" + collision.transform.name + ")", this);
		this.collisionExits.Add(collision.transform);
		// Removes only the first match; the enter handler never adds a duplicate, so one removal
		// clears the entry.
		if (this.currentCollisions.Contains(collision.transform))
			this.currentCollisions.Remove(collision.transform);
		if (this.collisionExitDebugType.HasFlag(DebugTypes.Pause))
			Debug.Break();
	}

	void OnTriggerEnter(Collider other)
	{
		if (this.triggerEnterDebugType.HasFlag(DebugTypes.LogDebug))
			Debug.Log("CollisionDetection.OnTriggerEnter(" + other.name + ")", this);
		this.triggerEnters.Add(other.transform);
		if (!this.currentTriggers.Contains(other.transform))
			this.currentTriggers.Add(other.transform);
		if (this.triggerEnterDebugType.HasFlag(DebugTypes.Pause))
			Debug.Break();
	}
	
	void OnTriggerExit(Collider other)
	{
		if (this.triggerExitDebugType.HasFlag(DebugTypes.LogDebug))
			Debug.Log("CollisionDetection.OnTriggerExit(" + other.name + ")", this);
		this.triggerExits.Add(other.transform);
		if (this.currentTriggers.Contains(other.transform))
			this.currentTriggers.Remove(other.transform);
		
		// The pause comes after the log and the list updates, so the paused frame already shows
		// this event in the console and the Inspector.
		if (this.triggerExitDebugType.HasFlag(DebugTypes.Pause))
			Debug.Break();
	}
}
