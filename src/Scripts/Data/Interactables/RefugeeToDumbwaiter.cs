/*
 * Lets the player send refugees standing in this trigger into a dumbwaiter and rescue them.
 * Trigger callbacks keep myRefugees and playerInteract current and offer this interactable while
 * both a player and a refugee are present. Interacting sends the first listed refugee to target
 * and waits for its refugeeInDumbwaiter event. That event starts SaveRefugee, which closes the
 * animator, removes the refugee, raises the static refugeeSaved event and saves a checkpoint.
 * While refugeeInside is set, a second send is blocked until the rescue finishes or a checkpoint
 * reset clears it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RefugeeToDumbwaiter : Interactable
{
	#region Variables
	[Header("Dumbwaiter Config")]
	public Animator myAnimator = null;
	public bool notifyInk = true;
	public bool saveCheckpointOnRefugeeRescue = true;
	public List<Refugee_AI> myRefugees = null;
	public AITarget target = null;
	/// <summary>
	/// Refugee currently walking into or riding the dumbwaiter; non-null means a rescue is in
	/// progress, and further interactions are ignored.
	/// </summary>
	private Refugee_AI refugeeInside = null;
	private Coroutine saveRefugeeCoroutine = null;
	#endregion
	public static event RefugeeSaved refugeeSaved;
	protected override void OnEnable()
	{
		base.OnEnable();

		SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
	}
	protected override void OnDisable()
	{
		base.OnDisable();

		SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
	}
	/// <summary>
	/// A checkpoint reset cancels any pending rescue and forgets the refugee, so the next
	/// interaction can send a new one.
	/// </summary>
	private void SaveManager_checkPointResetStarted()
	{
		if(saveRefugeeCoroutine != null)
		{
			StopCoroutine(saveRefugeeCoroutine);
		}
		refugeeInside = null;
		saveRefugeeCoroutine = null;
	}
	protected override void Start()
	{
		base.Start();

		if(myRefugees == null)
		{
			myRefugees = new List<Refugee_AI>();
		}
		if(myAnimator != null)
		{
			myAnimator.SetBool("Open", false);
		}
	}
	protected override void OnTriggerEnter(Collider other)
	{
		if(debug) Debug.Log("RefugeeToDumbwaiter.OnTriggerEnter(\"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\")", other.gameObject);

		if(other.gameObject.tag == "Player" && playerInteract == null)
		{
			playerInteract = other.GetComponent(typeof(Interact)) as Interact;
		}
		if(other.tag == "Refugee")
		{
			Refugee_AI tempAI = other.GetComponent<Refugee_AI>();
			if(tempAI != null && !myRefugees.Contains(tempAI))
			{
				myRefugees.Add(tempAI);
			}
		}
		// The interactable is offered only while the player is known and at least one refugee is
		// waiting; an entry by either the player or a refugee can complete this pair.
		if(playerInteract != null && myRefugees.Count > 0)
		{
			playerInteract.AddInteractable(this);
		}
	}
	protected override void OnTriggerExit(Collider other)
	{
		if(debug) Debug.Log("RefugeeToDumbwaiter.OnTriggerExit(\"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\")", other.gameObject);

		if(other.gameObject.tag == "Player")
		{
			if(playerInteract == null)
			{
				playerInteract = other.GetComponent(typeof(Interact)) as Interact;
			}
			if(playerInteract != null)
			{
				playerInteract.RemoveInteractable(this);
			}
			playerInteract = null;
		}
		if(other.tag == "Refugee")
		{
			Refugee_AI tempAI = other.GetComponent<Refugee_AI>();
			// A refugee walking to target can leave the trigger, so it may already be gone from
			// the list by the time SaveRefugee runs.
			if(myRefugees.Contains(tempAI))
			{
				myRefugees.Remove(tempAI);
				if(playerInteract != null && myRefugees.Count == 0)
				{
					playerInteract.RemoveInteractable(this);
				}
			}
		}
	}
	protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
		if(debug) Debug.Log("RefugeeToDumbwaiter.Interacted_Generic(" + (callerObject != null ? callerObject.name : "(null object), " + secondaryInteract.ToString()));

		if(refugeeInside == null && myRefugees.Count > 0 && target != null)
		{
			if(myAnimator != null && !myAnimator.GetBool("Open"))
			{
				myAnimator.SetBool("Open", true);
			}
			// The earliest-added refugee still in the trigger is sent first.
			myRefugees[0].ReceiveTarget(target, true);
			refugeeInside = myRefugees[0];
			// Removing before adding keeps exactly one subscription even if the same refugee is
			// sent again.
			refugeeInside.refugeeInDumbwaiter -= RefugeeInside_refugeeInDumbwaiter;
			refugeeInside.refugeeInDumbwaiter += RefugeeInside_refugeeInDumbwaiter;

			if(debug) Debug.Log("Telling refugee '" + refugeeInside.AIName + "' to enter dumbwaiter.");
		}
	}
	private void RefugeeInside_refugeeInDumbwaiter(Refugee_AI theRefugee)
	{
		if(theRefugee != null)
		{
			theRefugee.refugeeInDumbwaiter -= RefugeeInside_refugeeInDumbwaiter;
		}
		saveRefugeeCoroutine = StartCoroutine(SaveRefugee());
	}
	/// <summary>
	/// Closes the doors and waits 1.5 seconds. It then hides the refugee, moves it to the world
	/// origin, and starts its dialog story named AIName plus "_Saved" if notifyInk is set. It
	/// raises refugeeSaved before clearing refugeeInside, so listeners still receive the refugee.
	/// </summary>
	private IEnumerator SaveRefugee()
	{
		if(myAnimator != null)
		{
			myAnimator.SetBool("Open", false);
		}
		yield return new WaitForSeconds(1.5f);
		if(refugeeInside != null)
		{
			refugeeInside.gameObject.SetActive(false);
			refugeeInside.transform.position = Vector3.zero;

			if(notifyInk)
			{
				DialogManager.instance.StartStory(refugeeInside.AIName + "_Saved", "default", transform);
			}
		}
		if(myRefugees.Contains(refugeeInside))
		{
			myRefugees.Remove(refugeeInside);
		}
		if(refugeeSaved != null)
        {
			refugeeSaved(refugeeInside);
        }
		refugeeInside = null;
		saveRefugeeCoroutine = null;

		// Any save already running is aborted before the new checkpoint is made.
		if(saveCheckpointOnRefugeeRescue)
        {
			SaveManager.instance.AbortSave();
			SaveManager.instance.CreateCheckpoint(false);
        }
	}
	public override bool CanBeInteractedWith()
	{
		return base.CanBeInteractedWith() && myRefugees.Count > 0;
	}
	public delegate void RefugeeSaved(Refugee_AI savedAI);
}
