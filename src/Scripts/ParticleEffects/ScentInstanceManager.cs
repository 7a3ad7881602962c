/*
 * Pools one particle system for one scent note type and emits it from many registered emitter
 * transforms. Each registered point is a ParticleEffectData that holds a transform, a particle
 * lifetime, a spawn interval, scent object types and a seed. AddNewPoolPoint builds a point, and
 * AddUniquePoolPoint gives it a random id and turns rendering on. LateUpdate emits one particle
 * from each point that is due, and callers use the returned ids with StopEffect and
 * UpdateScentObjectType. Pause and scent-learned events, subscribed only while enabled, pause the
 * system or refresh the matching points.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScentInstanceManager : MonoBehaviour 
{

	/// <summary>
	/// ScentParticleEffectManager matches callers to this pool by this note type.
	/// </summary>
	public ScentManager.ScentNoteType myScentType;
	public ParticleSystem myParticleSystem;
	/// <summary>
	/// One EmitParams value is reused and overwritten on each emit.
	/// </summary>
	private ParticleSystem.EmitParams baseParams;
	/// <summary>
	/// Registered emitter points. Entries that have become null are removed during LateUpdate.
	/// </summary>
	public List<ParticleEffectData> myData;
	/// <summary>
	/// True while there are points to process. AddUniquePoolPoint sets it, and LateUpdate clears it
	/// once the list is empty.
	/// </summary>
	public bool rendering;

	/// <summary>
	/// The camera this object is kept in front of. Start fills it from Camera.main if it is left
	/// empty.
	/// </summary>
	public Camera myRenderCamera;

	/// <summary>
	/// Earliest pending spawn time across all points, cached so LateUpdate skips the scan until
	/// that time passes.
	/// </summary>
	public float nextSpawnTime;
	
	public static readonly int[] seeds = {23, 35, 11, 105, 59, 18, 47, 6, 4, 57, 33, 74, 40, 81, 16, 28, 85, 32, 8, 20, 15, 109, 44, 3, 1, 13, 30, 42, 37, 49, 78, 25, 29, 70, 5, 17, 12, 24, 41, 0, 51, 10, 27, 39, 34, 46, 22, 63, 26, 38, 55, 14, 9, 21, 142, 50, 48, 7, 89, 36, 96, 2, 19, 31};

	public void Start()
	{
		if(myRenderCamera == null)
			myRenderCamera = Camera.main;
	}
	public void OnEnable()
	{
		PauseManager.pauseEvent += PauseUnpause;
		ScentManager.scentLearned += ScentLearned;
	}

	public void OnDisable()
	{
		PauseManager.pauseEvent -= PauseUnpause;
		ScentManager.scentLearned -= ScentLearned;
	}

	/// <summary>
	/// Only points whose base object type equals the learned type get their effective type
	/// recomputed by ScentManager and a new seed.
	/// </summary>
	private void ScentLearned(ScentManager.ScentObjectType scentLearned)
	{
		foreach(ParticleEffectData data in myData)
		{
			if(data.myObjectType == scentLearned)
			{
				data.myEffectiveObjectType = ScentManager.instance.GetCurrentScentObjectTypeForScentObjectType(data.myObjectType);
				data.UpdateRandomSeed();
			}
		}
	}

	/// <summary>
	/// Follows the global pause event: Play on unpause, Pause otherwise.
	/// </summary>
	public virtual void PauseUnpause(bool isPaused)
	{
		if(!isPaused) myParticleSystem.Play();
		else myParticleSystem.Pause();
	}

	/// <summary>
	/// Emits one particle at the emitter's position with the point's lifetime and seed, then
	/// schedules that point's next emission one spawn interval ahead.
	/// </summary>
	public virtual void EmitMe(ParticleEffectData data)
	{
		baseParams.ResetStartLifetime();
		baseParams.position = data.emitter.position;
        // With this on, the system's shape module still offsets the given position, so particles
        // spread around the emitter instead of starting at a single spot.
        baseParams.applyShapeToPosition = true;
		baseParams.startLifetime = data.lifetime;
		// The point's seed drives this particle's random values, so a refreshed seed changes how
		// later particles look.
		baseParams.randomSeed = data.myScentRandomSeed;
		myParticleSystem.Emit(baseParams, 1);

		data.nextSpawnTime = Time.time + data.spawnWaitTime;
	}

	public void PrintParticleEffectData()
	{
	}

	/// <summary>
	/// Builds a multi-line debug string with one "name:value" line per listed EmitParams field.
	/// </summary>
	public string ToStringEmitParams(ParticleSystem.EmitParams printMe)
	{
		string ret = "";
		ret += string.Format("angularVelocity:{0}\n",printMe.angularVelocity);
		ret += string.Format("angularVelocity3D:{0}\n",printMe.angularVelocity3D);
		ret += string.Format("applyShapeToPosition:{0}\n",printMe.applyShapeToPosition);
		ret += string.Format("axisOfRotation:{0}\n",printMe.axisOfRotation);
		ret += string.Format("position:{0}\n",printMe.position);
		ret += string.Format("randomSeed:{0}\n",printMe.randomSeed);
		ret += string.Format("rotation:{0}\n",printMe.rotation);
		ret += string.Format("rotation3D:{0}\n",printMe.rotation3D);
		ret += string.Format("startLifetime:{0}\n",printMe.startLifetime);
		ret += string.Format("startSize:{0}\n",printMe.startSize);
		ret += string.Format("startSize3D:{0}\n",printMe.startSize3D);
		ret += string.Format("velocity:{0}\n",printMe.velocity);
		return ret;
	}

	/// <summary>
	/// Removes the first point with this id, searching from the end of the list. An unknown id
	/// changes nothing.
	/// </summary>
	public void StopEffect(int id)
	{
		for(int i = myData.Count - 1; i >=0; i --)
		{
			if(myData[i] != null && myData[i].uniqueID == id)
			{
				myData.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Sets the point's base object type, asks ScentManager for the matching effective type, then
	/// refreshes the seed. An unknown id changes nothing.
	/// </summary>
	public void UpdateScentObjectType(int id, ScentManager.ScentObjectType newType)
	{
		for(int i = myData.Count - 1; i >=0; i --)
		{
			if(myData[i] != null && myData[i].uniqueID == id)
			{
				myData[i].myObjectType = newType;
				myData[i].myEffectiveObjectType = ScentManager.instance.GetCurrentScentObjectTypeForScentObjectType(newType);
				myData[i].UpdateRandomSeed();
				return;
			}
		}
	}
	
	public virtual int AddNewPoolPoint(Transform newEmitter, float newLifetime, float spawnRate, ScentManager.ScentObjectType myObjectType)
	{
		ParticleEffectData newPoint = new ParticleEffectData();
		newPoint.emitter = newEmitter;
		newPoint.lifetime = newLifetime;
		// The interval is the reciprocal of the rate: 4 per second gives 0.25 s between particles.
		newPoint.spawnWaitTime = 1/spawnRate;
		// The first particle is due at once.
		newPoint.nextSpawnTime = Time.time;
		newPoint.myObjectType = myObjectType;
		newPoint.myEffectiveObjectType = ScentManager.instance.GetCurrentScentObjectTypeForScentObjectType(myObjectType);
		newPoint.UpdateRandomSeed();

		return AddUniquePoolPoint(newPoint);
	}

	/// <summary>
	/// Overload for untyped points, which are registered as ScentObjectType.Unknown.
	/// </summary>
	public virtual int AddNewPoolPoint(Transform newEmitter, float newLifetime, float spawnRate)
	{
		return AddNewPoolPoint(newEmitter, newLifetime, spawnRate, ScentManager.ScentObjectType.Unknown);
	}

	/// <summary>
	/// Same as the rate-based overload, except that lifetime and interval come from the constant
	/// start lifetime of main and the constant rate over time of emit.
	/// </summary>
	public virtual int AddNewPoolPoint(Transform newEmitter, ParticleSystem.MainModule main, ParticleSystem.EmissionModule emit, ScentManager.ScentObjectType myObjectType)
	{
		ParticleEffectData newPoint = new ParticleEffectData();
		newPoint.emitter = newEmitter;
		newPoint.lifetime = main.startLifetime.constant;
		newPoint.spawnWaitTime = 1/emit.rateOverTime.constant;
		newPoint.nextSpawnTime = Time.time;
		newPoint.myObjectType = myObjectType;
		newPoint.myEffectiveObjectType = ScentManager.instance.GetCurrentScentObjectTypeForScentObjectType(myObjectType);
		newPoint.UpdateRandomSeed();

		return AddUniquePoolPoint(newPoint);
	}
	
	public virtual int AddNewPoolPoint(Transform newEmitter, ParticleSystem.MainModule main, ParticleSystem.EmissionModule emit)
	{
		return AddNewPoolPoint(newEmitter, main, emit, ScentManager.ScentObjectType.Unknown);
	}
     
     /// <summary>
     /// Assigns the point a random id not already used in this pool, appends it and enables
     /// rendering. Returns that id, or 0 when data is null.
     /// </summary>
     public virtual int AddUniquePoolPoint(ParticleEffectData data)
     {
          if(data != null)
          {
               // Random.value lies in [0,1], so the truncated id falls between 0 and 10,000,000.
               data.uniqueID = (int)(Random.value * 10000000.0f);

               if(myData == null)
               {
                    myData = new List<ParticleEffectData>();
               }

               if(myData.Count > 0)
               {
                    // On a clash, a new id is drawn and i is reset, so the list is checked again
                    // against the new value.
                    for(int i = 0; i < myData.Count; i++)
                    {
                         if(myData[i].uniqueID == data.uniqueID)
                         {
                              data.uniqueID = (int)(Random.value * 10000000.0f);
                              i = 0;
                         }
                    }
               }

               myData.Add(data);

               rendering = true;

               return data.uniqueID;
          }

          return 0;
     }

	/// <summary>
	/// While rendering, scans the points only once the cached earliest spawn time has passed,
	/// emitting those that are due. It then moves this object in front of the camera.
	/// </summary>
	public virtual void LateUpdate()
     {
          if(rendering)
          {
               if(myData.Count > 0)
               {
                    // A point added after the last scan also waits for this cached time, even
                    // though its own spawn time is already due.
                    if(nextSpawnTime < Time.time)
                    {
                         // Starts 100 s ahead so the loop below can lower it to the earliest
                         // pending spawn. For example, points next due at 5.2 and 5.5 leave it at
                         // 5.2, and nothing is scanned before then.
                         nextSpawnTime = Time.time+100.0f;

                         // Walks backwards so that RemoveAt on a null entry does not shift entries
                         // that have not been visited yet.
                         for(int i = myData.Count - 1; i >=0; i --)
                         {
                              if(myData[i] != null)
                              {
                                   if(myData[i].nextSpawnTime < Time.time)
                                   {
                                        EmitMe(myData[i]);
                                        myData[i].nextSpawnTime = Time.time + myData[i].spawnWaitTime;
                                   }

                                   if(myData[i].nextSpawnTime < nextSpawnTime)
                                   {
                                        nextSpawnTime = myData[i].nextSpawnTime;
                                   }
                              }
                              else
                              {
                                   myData.RemoveAt(i);
                              }
                         }
                    }
               }
               else
               {
                    // With no points left, processing stops, though EnsureRender still runs this
                    // frame.
                    rendering = false;
               }

               EnsureRender();
          }
     }

     /// <summary>
     /// Places this object 2 units beyond the camera's near clip plane along the camera's forward
     /// axis. A near plane of 0.3 puts it 2.3 units ahead.
     /// </summary>
     public void EnsureRender()
     {
          if(myRenderCamera != null)
          {
               transform.position = myRenderCamera.transform.TransformPoint(Vector3.forward * (2.0f + myRenderCamera.nearClipPlane));
          }
     }
     
     /// <summary>
     /// Maps scent object types to icons. The three unknown animal kinds and Unknown all share the
     /// Unknown icon, and the player character uses Mouse. Types not listed have no key.
     /// </summary>
     public static readonly Dictionary<ScentManager.ScentObjectType, IconIndex> objectTypeToIconIndex = new Dictionary<ScentManager.ScentObjectType, IconIndex>()
     {
          { ScentManager.ScentObjectType.Beet, IconIndex.Beet }
          , { ScentManager.ScentObjectType.Blackberry, IconIndex.BlackBerry }
          , { ScentManager.ScentObjectType.Corn, IconIndex.CornHusked }
          , { ScentManager.ScentObjectType.Mushroom, IconIndex.Mushrooms }
          , { ScentManager.ScentObjectType.Honey, IconIndex.Honey }
          , { ScentManager.ScentObjectType.Garlic, IconIndex.Garlic }
          , { ScentManager.ScentObjectType.Pumpkin, IconIndex.Pumpkin }
          , { ScentManager.ScentObjectType.Carrot, IconIndex.Carrot }
          , { ScentManager.ScentObjectType.ChiliPepper, IconIndex.ChiliPepper }
          , { ScentManager.ScentObjectType.Fish, IconIndex.Fish }
          , { ScentManager.ScentObjectType.Hotroot, IconIndex.HotRoot }
          , { ScentManager.ScentObjectType.Mouse, IconIndex.Mouse }
          , { ScentManager.ScentObjectType.Onion, IconIndex.Onion }
          , { ScentManager.ScentObjectType.Pickle, IconIndex.Pickle }
          , { ScentManager.ScentObjectType.Potato, IconIndex.Potato }
          , { ScentManager.ScentObjectType.Rosemary, IconIndex.Rosemary }
          , { ScentManager.ScentObjectType.Sauerkraut, IconIndex.Sauerkraut }
          , { ScentManager.ScentObjectType.Tomato, IconIndex.Tomato }
          , { ScentManager.ScentObjectType.UnknownAnimal, IconIndex.Unknown }
          , { ScentManager.ScentObjectType.UnknownEnemyAnimal, IconIndex.Unknown }
          , { ScentManager.ScentObjectType.UnknownFriendlyAnimal, IconIndex.Unknown }
          , { ScentManager.ScentObjectType.Unknown, IconIndex.Unknown }
          , { ScentManager.ScentObjectType.Shrimp, IconIndex.Shrimp}
          , { ScentManager.ScentObjectType.Player_Character, IconIndex.Mouse}
          , { ScentManager.ScentObjectType.Mole, IconIndex.Mole}
          , { ScentManager.ScentObjectType.Squirrel, IconIndex.Squirrel}
          , { ScentManager.ScentObjectType.Stoat, IconIndex.Stoat}
          , { ScentManager.ScentObjectType.Rat, IconIndex.Rat}
          , { ScentManager.ScentObjectType.Weret, IconIndex.Weret}
          , { ScentManager.ScentObjectType.Apple, IconIndex.Apple}
          , { ScentManager.ScentObjectType.Smoke, IconIndex.Smoke}
          , { ScentManager.ScentObjectType.Cedar, IconIndex.Cedar}
          , { ScentManager.ScentObjectType.Foxglove, IconIndex.Foxglove}
          , { ScentManager.ScentObjectType.Dirt, IconIndex.FreshDirt}
          , { ScentManager.ScentObjectType.Lilac, IconIndex.Lilac}
          , { ScentManager.ScentObjectType.Methane, IconIndex.Methane}
          , { ScentManager.ScentObjectType.Pine, IconIndex.PineTree}
          , { ScentManager.ScentObjectType.Rose, IconIndex.Rose}
          , { ScentManager.ScentObjectType.Ale, IconIndex.Ale}
          , { ScentManager.ScentObjectType.Bread, IconIndex.Bread}
          , { ScentManager.ScentObjectType.Butter, IconIndex.Butter}
          , { ScentManager.ScentObjectType.Cattail, IconIndex.Cattail}
          , { ScentManager.ScentObjectType.Cheese, IconIndex.Cheese}
          , { ScentManager.ScentObjectType.Vinegar, IconIndex.Vinegar}
          , { ScentManager.ScentObjectType.Oil, IconIndex.Oil}
          , { ScentManager.ScentObjectType.Tobacco, IconIndex.Tobacco}
          , { ScentManager.ScentObjectType.Liam, IconIndex.Liam}
          , { ScentManager.ScentObjectType.Sophia, IconIndex.Sophia}
          , { ScentManager.ScentObjectType.Badger, IconIndex.Badger}
          , { ScentManager.ScentObjectType.Bat, IconIndex.Bat}
          , { ScentManager.ScentObjectType.Cat, IconIndex.Cat}
          , { ScentManager.ScentObjectType.Radish, IconIndex.Radish}
          , { ScentManager.ScentObjectType.Hare, IconIndex.Hare}
          , { ScentManager.ScentObjectType.Hedgehog, IconIndex.Hedgehog}
          , { ScentManager.ScentObjectType.Owl, IconIndex.Owl}
          , { ScentManager.ScentObjectType.Shrew, IconIndex.Shrew}
          , { ScentManager.ScentObjectType.Snake, IconIndex.Snake}
          , { ScentManager.ScentObjectType.Chamomile, IconIndex.Chamomile}
          , { ScentManager.ScentObjectType.Cinnamon, IconIndex.Cinnammon}
          , { ScentManager.ScentObjectType.Ginkgo, IconIndex.Ginkgo}
          , { ScentManager.ScentObjectType.Mint, IconIndex.Mint}
          , { ScentManager.ScentObjectType.Nasturtium, IconIndex.Nasturtium}
          , { ScentManager.ScentObjectType.Valerian, IconIndex.Valerian}
          , { ScentManager.ScentObjectType.Vanilla, IconIndex.Vanilla}
          , { ScentManager.ScentObjectType.Eggplant, IconIndex.Eggplant}
          , { ScentManager.ScentObjectType.Pineapple, IconIndex.Pineapple}
     };

     /// <summary>
     /// Values are implicit and count from 0 in this order, with Cedar as 0, so inserting or
     /// reordering members renumbers every member after that point. Rot and Sweet are not targets
     /// of the table above.
     /// </summary>
     public enum IconIndex
     {
          Cedar
          , Foxglove
          , FreshDirt
          , Lilac
          , Methane
          , PineTree
          , Unknown
          , Rose
          , Smoke
          , Ale
          , Apple
          , Beet
          , BlackBerry
          , Bread
          , Butter
          , Carrot
          , Cattail
          , Cheese
          , CornHusked
          , Fish
          , Honey
          , Mushrooms
          , Onion
          , Pickle
          , Potato
          , Pumpkin
          , Sauerkraut
          , Shrimp
          , Tomato
          , Vinegar
          , Rot
          , Sweet
          , Oil
          , Tobacco
          , Liam
          , Sophia
          , Badger
          , Bat
          , Cat
          , Radish
          , Hare
          , Hedgehog
          , Mole
          , Mouse
          , Owl
          , Rat
          , Shrew
          , Snake
          , Squirrel
          , Stoat
          , Weret
          , Chamomile
          , Cinnammon
          , Garlic
          , Ginkgo
          , HotRoot
          , Mint
          , Nasturtium
          , ChiliPepper
          , Rosemary
          , Valerian
          , Vanilla
          , Eggplant
          , Pineapple
     }
}
