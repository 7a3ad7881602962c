/*
 * A point of interest seen through a WayglassArea. Interacting on it can show a timed objective
 * marker, report myID to RankManager and activate its linked Activatables, while WayglassArea
 * starts and stops its particle system. HasInteractAction tells WayglassArea whether any of these
 * interactions would do something.
 */
using UnityEngine;
using System.Collections.Generic;

public class WayglassTarget : Activatable
{
	#region Variables
	public bool exitWayglassOnInteract = false;
	public float markLocationOnInteractTime = 0f;
	[Header("Wayglass Target Info")]
	public int myID = -1;
	public List<Activatable> myActivatables = null;
	[SerializeField]
	protected ParticleSystem myPS = null;
	#endregion
	/// <summary>
	/// The marker is hidden whenever the target is disabled or activated, provided ObjectiveManager
	/// is initialised.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();

		if(ObjectiveManager.instance_Initialised)
        {
			ObjectiveManager.instance.HideWayglassObjectiveIcon(transform);
		}
	}
	void Start()
    {
		StopPS(true);
	}
	protected override void VirtualActivate()
	{
		if(debug) Debug.Log("WayglassTarget.VirtualActivate()", this);

		if(ObjectiveManager.instance_Initialised)
        {
			ObjectiveManager.instance.HideWayglassObjectiveIcon(transform);
		}
	}
	public void WayglassInteract()
    {
		if(ObjectiveManager.instance_Initialised && markLocationOnInteractTime > 0f)
        {
			ObjectiveManager.instance.ShowWayglassObjectiveIcon(transform, markLocationOnInteractTime);
        }

		if(RankManager.instance_Initialised && myID >= 0)
        {
			RankManager.instance.WayglassPOIObserved(myID);
        }

		foreach(Activatable tempActivatable in myActivatables)
        {
			if(tempActivatable != null)
            {
				tempActivatable.Activate();
            }
        }
    }
	/// <summary>
	/// True if an interaction would have an effect: a marker time, exit on interact, or at least
	/// one non-null Activatable; myID alone does not count.
	/// </summary>
	public bool HasInteractAction()
    {
		if(markLocationOnInteractTime > 0f)
        {
			return true;
        }

		if(exitWayglassOnInteract)
        {
			return true;
        }

		foreach(Activatable tempActivatable in myActivatables)
        {
			if(tempActivatable != null)
            {
				return true;
            }
        }

		return false;
    }
	public void StartPS()
    {
		if(myPS != null)
        {
			myPS.Play();
        }
    }
	/// <summary>
	/// With clear set, live particles are removed at once; otherwise the existing ones finish. The
	/// first argument false leaves child particle systems untouched.
	/// </summary>
	public void StopPS(bool clear)
    {
		if(myPS != null)
        {
			myPS.Stop(false, clear ? ParticleSystemStopBehavior.StopEmittingAndClear : ParticleSystemStopBehavior.StopEmitting);
        }
    }
}
