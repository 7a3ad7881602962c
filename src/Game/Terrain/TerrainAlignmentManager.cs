/*
 * Snaps registered objects down onto the ground, in edit mode as well as play mode. Ticking
 * registerNow raises a static event that live subjects answer by adding themselves. Ticking
 * alignNow hides the subjects, drops each onto the assigned terrain's height or else onto the
 * first collider below it, then shows them again.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class TerrainAlignmentManager : MonoBehaviour
{
	public delegate void RegistrationCall(TerrainAlignmentManager tam);

	public static event RegistrationCall callForRegistration;
	/// <summary>
	/// These inspector flags act as buttons: Update clears each flag before running its action, so
	/// each tick fires once.
	/// </summary>
	public bool registerNow;
	public bool alignNow;
	public List<TerrainAlignmentSubject> objectsToAlign;

	public Terrain myTerrain;

	public void Update()
	{
		if (registerNow)
		{
			registerNow = false;
			CallRegistrants();
		}
		if (alignNow)
		{
			alignNow = false;
			AlignSubjects();
		}
	}

	public void CallRegistrants()
	{
		if (callForRegistration != null)
		{
			callForRegistration(this);
		}
	}

	/// <summary>
	/// Returns false and adds nothing when the subject is already listed, so each subject appears
	/// once.
	/// </summary>
	public bool RegisterSubject(TerrainAlignmentSubject newSubject)
	{
		if (objectsToAlign.Contains(newSubject))
		{
			return false;
		}
		else
		{
			objectsToAlign.Add(newSubject);
			return true;
		}
	}

	public void AlignSubjects()
	{
		if (objectsToAlign != null && objectsToAlign.Count > 0)
		{
			//deactivate subjects
			for (int i = objectsToAlign.Count - 1; i > -1; i--)
			{
				// Walking the list backwards lets RemoveAt drop null entries without skipping the
				// item that follows.
				if (objectsToAlign[i] != null)
				{
					// Deactivating subjects first keeps their own colliders out of the downward
					// raycast.
					objectsToAlign[i].gameObject.SetActive(false);
				}
				else
				{
					objectsToAlign.RemoveAt(i);
				}
			}

			if (myTerrain != null)
			{
				//align subjects to terrain
				Vector3 currentPosition;
				for (int i = 0; i < objectsToAlign.Count; i++)
				{
					if (objectsToAlign[i] != null)
					{
						currentPosition = objectsToAlign[i].transform.position;
						// SampleHeight returns height relative to the terrain, so the terrain's
						// world y is added back.
						currentPosition.y = myTerrain.SampleHeight(currentPosition) + myTerrain.transform.position.y;

						objectsToAlign[i].transform.position = currentPosition;
					}
				}
			}
			else
			{
				//cast downward
				Ray myRay = new Ray(Vector3.zero, Vector3.down * 200);

				RaycastHit hit;
				hit = new RaycastHit();
				for (int i = 0; i < objectsToAlign.Count; i++)
				{
					if (objectsToAlign[i] != null)
					{
						hit = new RaycastHit();

						// The ray starts 100 units above the subject and, with no distance given,
						// can reach any collider below it.
						myRay.origin = objectsToAlign[i].transform.position + Vector3.up * 100;
						if (Physics.Raycast(myRay, out hit))
						{
							objectsToAlign[i].transform.position = hit.point;
						}
					}
				}

			}

			for (int i = 0; i < objectsToAlign.Count; i++)
			{
				if (objectsToAlign[i] != null)
				{
					objectsToAlign[i].gameObject.SetActive(true);
				}
			}
		}
	}
}
