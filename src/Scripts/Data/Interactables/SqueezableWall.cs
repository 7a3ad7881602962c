/*
 * An interactable passage: using it fades the screen and, half a second later, runs
 * SetSqueezeInfo, while PlayerEntered and PlayerExited show and hide EndObject's mesh.
 */
using UnityEngine;
using System.Collections;

public class SqueezableWall : Interactable
{
	#region Variables
	[Space(10)]
	public GameObject StartObject = null;
	public GameObject EndObject = null;
	protected Interact interact = null;
	#endregion
	protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
		interact = null;
		if(debug) Debug.Log("SqueezableWall.Interact()", this);

		// Only callers with an Interact component trigger the fade and the coroutine.
		interact = callerObject.GetComponent<Interact>();

		if (interact != null)
		{
			ScreenFade.TransitionFade(0.5f, 1.5f, 0.5f);
			StartCoroutine(SetSqueezeInfo(0.5f));
		}
	}
	/// <summary>
	/// This version only waits; being virtual, a derived class can override it to act after the
	/// delay.
	/// </summary>
	protected virtual IEnumerator SetSqueezeInfo(float delay)
	{
		yield return new WaitForSeconds(delay);
	}
	public void PlayerEntered()
	{
		MeshRenderer tempRenderer = EndObject.GetComponent<MeshRenderer>();
		if (tempRenderer != null)
		{
			tempRenderer.enabled = true;
		}
	}
	public void PlayerExited()
	{
		MeshRenderer tempRenderer = EndObject.GetComponent<MeshRenderer>();
		if (tempRenderer != null)
		{
			tempRenderer.enabled = false;
		}
	}
}
