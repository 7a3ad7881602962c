using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

//note rule nav mesh reference
//https://docs.unity3d.com/Manual/class-NavMeshAgent.html
//https://docs.unity3d.com/ScriptReference/AI.NavMeshAgent.html
[RequireComponent(typeof(NavMeshAgent), typeof(Animator))]

public class DumbNavMeshAI : BaseAI {
	
	public Animator myAnimator;

	public NavMeshAgent myAgent;
	
	public float currentDistanceToTarget;

	public Transform[] myWaypoints;
	public int newPointIndex = 0;

	public float arrivalDistance;
	public bool patrol = false;
	public Patrol myPatrol;
	public float patrolSpeed;

	public bool ignoreTrail = false;
	Trail trailToFollow;
	List<int> trailsFollowed;
	public int currentTrailPositionIndex;
	public float trackSpeed;
	public float scentTrackingDistance;
	public Vector3 scentTrackingDirection;
	public GameObject scentTrail;
	public DumbNavMeshAI fightTarget;
	public float fightStartDistance;
	public float fightDistance;
	public float minFightDuration;
	public float fightStartTime = 0f;

	// Use this for initialization
	public override void Start () {

		base.Start();

		if(myAnimator == null){
			myAnimator = GetComponent<Animator>();
		}
		if(myAgent == null){
			myAgent = GetComponent<NavMeshAgent>();
		}

		trailsFollowed = new List<int>();

		// Each agent's animation speed is randomised to between 1x and 2x.
		myAnimator.speed = Random.value + 1f;

		scentTrackingDirection = Vector3.zero;

		if(patrol){
			SetupPatrol();
		}
		else {
			SelectWaypointByIndex(newPointIndex);
		}
	}

	#region ThinkLogic
	
	protected override void Think(){

		// Trail, then fight, then patrol, then scent or wander: earlier branches take priority.
		if(trailToFollow != null && !ignoreTrail){
			myState = AIStates.FollowTrail;
			myPatrol = null;

			if (trailToFollow.myBreadcrumbs != null && currentTrailPositionIndex < trailToFollow.myBreadcrumbs.Count){
				myAgent.destination = trailToFollow.myBreadcrumbs[currentTrailPositionIndex].location;
			}
			else{
				// The trail is used up, so drop it and think again. With trailToFollow null, the
				// recursive call cannot re-enter this branch.
				myAgent.speed = patrolSpeed;
				trailToFollow = null;
				Think();
			}
		}
		else if(fightTarget != null){
			// A fight is only released after minFightDuration has passed since StartFight, and
			// never while chasing. For example, a fight started at 10s with a duration of 3s is
			// released after 13s.
			if(myState != BaseAI.AIStates.ChasingFightTarget && fightStartTime + minFightDuration < Time.time){
				fightTarget = null;
				myStatus = AIStatus.None;
				myAgent.speed = patrolSpeed;
				Think();
			}
		}
		else if(patrol){
			myState = AIStates.Patrol; 

			// SetupPatrol keeps an existing myPatrol and only looks up the nearest patrol when it
			// is null.
			SetupPatrol();
		}
		else {
			//if last state was FollowScent, but we lost the scent
			if(myState == AIStates.FollowScent)
			{
				//start patrolling
				if(scentTrail == null)
				{
					patrol = true;
					myState = AIStates.Patrol; 
					
					SetupPatrol();
				}
			}
			else{
				myState = AIStates.Wander; 
			}
		}
	}
	#endregion

	#region BehaviorLogic

	
	protected override void Wander(){

		currentDistanceToTarget = Vector3.Distance(myAgent.destination, transform.position);

		if(currentDistanceToTarget < arrivalDistance){
			SelectRandomWaypoint();
		}
	}

	protected override void Patrol(){
		
		currentDistanceToTarget = Vector3.Distance(myAgent.destination, transform.position);
		if(currentDistanceToTarget < arrivalDistance && myPatrol != null ){
			// On arrival, step to the next waypoint with wrap-around: with 4 waypoints, index 3
			// goes to 0.
			newPointIndex = (newPointIndex + 1) % myPatrol.myWaypoints.Count;
			myAgent.destination = myPatrol.myWaypoints[newPointIndex].position;
		}
	}

	//setup this enemy to patrol using the patrol manager
	protected void SetupPatrol()
	{
		if(debug == true)
		{
			Debug.Log("DumbNavMeshAI.SetupPatrol()", this);
		}

		myAgent.speed = patrolSpeed;

		if(myPatrol == null)
		{
			myPatrol = PatrolManager.instance.GetNearestPatrol(transform.position);
			
			if( myPatrol != null )
			{
				// Start from the waypoint nearest the agent rather than from index 0.
				newPointIndex = myPatrol.GetNearestWaypointIndex(transform.position);
			}
		}

		if(debug == true)
		{
			Debug.Log("Patrol: " + myPatrol.name + " (waypoint index: "+newPointIndex+")", myPatrol);
		}
	}

	protected override void FollowTrail(){

		if(trailToFollow == null){
			if(debug){
				Debug.LogError("DumbNavMeshAI was told to follow a null trail!", this);
			}
			
			forceThink = true;
		}
		else {
			currentDistanceToTarget = Vector3.Distance(myAgent.destination, transform.position);

			if(currentDistanceToTarget < arrivalDistance){
				// Each arrival advances toward higher breadcrumb indexes. After the last
				// breadcrumb the trail is dropped and patrol speed restored.
				currentTrailPositionIndex++;
				
				if (currentTrailPositionIndex < trailToFollow.myBreadcrumbs.Count){
					myAgent.destination = trailToFollow.myBreadcrumbs[currentTrailPositionIndex].location;
				}
				else{
					myAgent.speed = patrolSpeed;
					trailToFollow = null;
					Think();
				}
			}
		}
	}

	protected override void FollowScent(){


		//if we have finished around
		if(Vector3.Distance(myAgent.destination, transform.position) < arrivalDistance ){
			// Zeroing the direction makes the next ScentDetected start a fresh average.
			scentTrackingDirection = Vector3.zero;
			forceThink = true;
		}
	}


	protected override void ChaseFightTarget(){

		if(fightTarget != null){

			myAgent.destination = fightTarget.transform.position;
			if(Vector3.Distance(transform.position, fightTarget.transform.position) < fightStartDistance ){
				// StartFight also pulls the opponent into the fight.
				StartFight(fightTarget);
			}
		}
		else{
			forceThink = true;
		}
	}


	protected override void Fighting(){

		myAgent.destination = fightTarget.transform.position;
		// Zero speed holds the agent in place while its destination keeps tracking the opponent.
		// Think restores patrolSpeed when the fight is released.
		myAgent.speed = 0f;
	}
	#endregion


	#region PublicLogic
	//We've hit a new intersection with a breadcrumb on it.  Check if it's the one we're looking for, if it is, switch to that trail.
	//NOTE: will follow the first relevant trail we receive and ignore all others, regardless of priority or how recent
	public void RecieveTrail(Trail newTrail, int breadCrumbIndex){
		if(trailToFollow == null){
			// Each trail index is accepted only once, so a trail already followed is ignored on
			// later crossings.
			if(newTrail != null && !trailsFollowed.Contains(newTrail.index)){
				trailsFollowed.Add(newTrail.index);
				
				// There is no break, so if several breadcrumbs share the id, the last one wins.
				for (int i=0; i<newTrail.myBreadcrumbs.Count; i++){
					
					//find the breadcrumb that matches the one passed over, and follow the trail going up/higher indexed
					if (newTrail.myBreadcrumbs[i].id == breadCrumbIndex){
						trailToFollow = newTrail;
						currentTrailPositionIndex = i;
						myAgent.speed = trackSpeed;
					}
				}
			}
			
			forceThink = true;
		}
		else {
			if(trailToFollow.index == newTrail.index){
				for (int i=0; i<newTrail.myBreadcrumbs.Count; i++){
					
					//find the breadcrumb that matches the one passed over, and follow the trail going up/higher indexed
					if (newTrail.myBreadcrumbs[i].id == breadCrumbIndex && i > currentTrailPositionIndex){
						
						// Only ever jumps forward along the current trail, never back.
						currentTrailPositionIndex = i;
					}
				}
			}
		}
	}

	void SelectRandomWaypoint(){
		int tempIndex = newPointIndex;
		
		// Keep drawing until the index differs, unless there is only one waypoint.
		while(tempIndex == newPointIndex && myWaypoints.Length > 1){
			tempIndex = Random.Range(0, myWaypoints.Length);
		}
		
		newPointIndex = tempIndex;
		
		SelectWaypointByIndex(newPointIndex);
	}
	
	void SelectNextWaypoint(){
		//bump up the index by one, and then use modulus (%) to loop back if it hit the max count of waypoints
		newPointIndex++;
		
		SelectWaypointByIndex(newPointIndex);
	}
	
	public void SelectWaypointByIndex(int index){
		//make sure the newPointIndex is within the array of waypoints (i.e. 0 to array.length-1, or always less than length)
		newPointIndex = index % myWaypoints.Length;
		SelectWaypointTransform(myWaypoints[newPointIndex]);
	}
	
	public void SelectWaypointTransform(Transform waypoint){
		myAgent.destination = waypoint.position;
	}

	public void ScentDetected(Vector3 direction)
	{
		if(debug == true)
		{
			Debug.Log("DumbNavMeshAI.ScentDetected("+direction+")", this);
		}

		// Scent is ignored while following a trail.
		if(myState != AIStates.FollowTrail){
			if(scentTrackingDirection == Vector3.zero){
				scentTrackingDirection = direction;
			}
			else {
				//simple average between all the directions
				scentTrackingDirection = (scentTrackingDirection + direction) / 2f;
			}
			
			// The newest direction weighs half and older ones halve on each call: (1,0,0) then
			// (0,0,1) gives about (0.71,0,0.71). If the two cancel out, Normalize yields zero and
			// the next call starts afresh.
			scentTrackingDirection.Normalize();
			
			myState = AIStates.FollowScent; //no scented track, charge ahead of your position
			
			// Clearing myPatrol makes the next SetupPatrol pick the patrol nearest to where the
			// scent led.
			myPatrol = null;
			patrol = true;

			myAgent.destination = transform.position + (scentTrackingDirection * scentTrackingDistance);
			
			Debug.DrawRay(myAgent.destination, Vector3.up, Color.magenta, 1f);
		}
	}

	public void NewFightTarget(DumbNavMeshAI opponent)
	{
		if(debug == true)
		{
			Debug.Log("DumbNavMeshAI.NewFightTarget(" + opponent.gameObject.name + ")", opponent.gameObject);
		}

		myState = AIStates.ChasingFightTarget; 
		fightTarget = opponent;
		myAgent.speed = trackSpeed;

	}

	public void StartFight(DumbNavMeshAI opponent){
		if(debug){
			Debug.Log("DumbNavMeshAI.StartFight(" + opponent.gameObject.name + ")", opponent.gameObject);
		}
		
		if(fightTarget == null){
			fightTarget = opponent;
		}
		
		// Call back only when the opponent has no target yet. The callee then finds this agent's
		// fightTarget already set, which stops the mutual recursion.
		if(fightTarget != null && fightTarget.fightTarget == null){
			fightTarget.StartFight(this);
		}
		
		myState = AIStates.Fighting;
		// Think measures minFightDuration from this time.
		fightStartTime = Time.time;
	}

	public bool SetStatus(AIStatus newStatus) {

		this.myStatus = newStatus;

		return(true);
	}

	#endregion
	#region TriggerEvent

	void OnTriggerEnter(Collider other)
	{
		if ( debug == true ) 
		{ 
			Debug.Log( "Character entered trigger \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject ); 
		}
		
		//	CHECK COLLIDER TYPE
		if ( other.gameObject.layer == 9 )
		{
			//	Switch off scent points we walk over
			Interactable interactable = other.GetComponent<Interactable>();

			// This is an exact type match, so subclasses of LeaveScentPoint are not disabled.
			if ( interactable != null && interactable.GetType() == typeof(LeaveScentPoint) )
			{
				((LeaveScentPoint)interactable).DisableScent();
			}
		}
		else if ( other.gameObject.layer == 11 )		//	Scent
		{
			//	Temporarily store the new sought after track.
			scentTrail = other.gameObject;
			
			//	Find out where the trail is located.  We'll store the value and while it is not zero, use it for calculations.
			Vector3 direction = other.transform.position - transform.position;
			// Pass the raw offset; ScentDetected averages and normalises it.
			ScentDetected(direction);
		}
		
		// This is checked independently of the layer branches above, and only angry agents start
		// chasing.
		if ( this.myStatus == AIStatus.Angry && other.gameObject.layer == 10 )
		{
			DumbNavMeshAI otherEnemy = other.GetComponent<DumbNavMeshAI>();

			if(otherEnemy != null)
			{
				//Adjust the status of the enemy if not hunting.
				myState = AIStates.ChasingFightTarget;

				fightTarget = otherEnemy;
				myAgent.speed = trackSpeed;
			}
		}
	}
	
	#endregion
}
