/*
 * Ticking findLedges logs each active GameObject tagged Hangable once, in edit or play mode, with
 * each log linked to its object, and then clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FindHangLedges : MonoBehaviour
{
	public bool findLedges;

	private void Update()
	{
		if(findLedges)
		{
			GameObject[] ledges = GameObject.FindGameObjectsWithTag("Hangable");
			for (int i = 0; i < ledges.Length; i++)
			{
				Debug.Log(ledges[i].gameObject, ledges[i].gameObject);
			}
			findLedges = false;
		}
	}
}
