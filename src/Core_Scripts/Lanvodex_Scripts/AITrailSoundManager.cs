/*
 * Plays a repeating MasterAudio stinger while any rat is following a trail. Each frame, Update
 * adds the elapsed time, rescans the rats into followingTrail, and fires the stinger once the time
 * passes stingerInterval. FootprintSeen picks that interval from a footprint's current lifetime.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AITrailSoundManager : Singleton<AITrailSoundManager>
{
	[DarkTonic.MasterAudio.SoundGroup]
	public string stingerSound;
	
	public List<Rat_AI> rats;
	public bool followingTrail;
	public float timeSinceLastStinger;


	[HeaderAttribute("Footprint Age")]
	[Tooltip("Ages higher than this will be used for the fast stinger speed")]
	public float mediumFootprintAge;
	
	[Tooltip("Ages lower than this will be used for the slow stinger speed")]
	public float oldFootprintAge;

	[HeaderAttribute("Time Between Stingers")]
	public float slowStingerInterval;
	public float mediumStingerInterval;
	public float fastStingerInterval;
	public float stingerInterval;
	
	
    
    // Start is called before the first frame update
    void Start()
    {
        // Rats set in the inspector are kept; only a null or empty list is filled, once, from
        // every Rat_AI in the scene.
        if (rats == null || rats.Count == 0)
		{
			rats = FindObjectsOfType<Rat_AI>().ToList();
		}

		
    }

    // Update is called once per frame
    void Update()
    {
		timeSinceLastStinger += Time.deltaTime;
        CheckFollowingTrail();

		if (followingTrail && timeSinceLastStinger > stingerInterval)
		{
			PlayStinger();
		}

    }

	public void FootprintSeen(FootstepMarker footstep)
	{
		float age = footstep.currentMarkerLifetime;
		
		// With oldFootprintAge 5 and mediumFootprintAge 10, age 3 gives the slow interval, 7 the
		// medium and 12 the fast; the choice lasts until the next footprint is seen.
		if (age <= oldFootprintAge) 
		{
			stingerInterval = slowStingerInterval;
		}
		else if (age > oldFootprintAge && age <= mediumFootprintAge)
		{
			stingerInterval = mediumStingerInterval;
		}
		else
		{
			stingerInterval = fastStingerInterval;
		}
		
	}


	void CheckFollowingTrail()
	{
		bool trailing = false;

		for (int i = 0; i < rats.Count; i++)
		{
			if (rats != null && rats[i] != null && rats[i].myState == AIEnum.AIState.followTrail)
			{
				trailing = true;
				break;
			}
		}

		followingTrail = trailing;

	}

	void PlayStinger()
	{
		if (!string.IsNullOrEmpty(stingerSound))
		{
			Debug.Log("Playing stinger!");
			MasterAudio.PlaySound(stingerSound);
			timeSinceLastStinger = 0f;
		}

	}



	

	 
}
