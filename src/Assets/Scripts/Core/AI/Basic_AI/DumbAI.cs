using UnityEngine;

public class DumbAI : BaseAI
{   
	public Animator myAnimator;
	float forwardVelocity = 0f;
	float turningVelocity = 0f;

	public float movementSpeed;
	public float turningSpeed;

	public Transform[] myWaypoints;
	public Transform nextPoint;
	
	// Use this for initialization - called BEFORE Update()
	public override void Start ()
	{
		base.Start();

		if(myAnimator != null){
			// Random.value is in [0,1], so each agent plays its animations at between 1x and 2x
			// speed.
			myAnimator.speed = Random.value + 1f;
		}
	}
	
	protected override void Wander(){
		
		// Once within 5 units of the current waypoint, a different waypoint is chosen.
		if(Vector3.Distance(nextPoint.position, transform.position) < 5f){
			SelectWaypoint();
		}
		
		forwardVelocity = 1f;
		
		//if we're walking (velocity is greater than 0f), make sure the animator's "Forwards" variable is set to the forward velocity, and slowly move us in that direction.
		if(forwardVelocity > 0f){

			if(myAnimator){
				myAnimator.SetFloat("Forward", forwardVelocity);
			}

			transform.Translate(Vector3.forward * forwardVelocity * movementSpeed * Time.deltaTime, Space.Self);

			//else, if we have an animator, but it's not walking, make sure the animator's forward velocity is 0 (i.e. not animating the feet).
		}
		else if(myAnimator){
			myAnimator.SetFloat("Forward", 0);
		}
		
		// The agent keeps turning until its forward ray hits nextPoint itself, so the waypoint
		// needs a collider that resolves to that transform.
		turningVelocity = 1f;

		RaycastHit[] hits = Physics.RaycastAll (new Ray(transform.position, transform.forward));

		if(hits != null && hits.Length != 0){

			foreach( RaycastHit hit in hits){
				if(hit.transform == nextPoint){
					turningVelocity = 0f;
				}
			}
			
		}
		
		//if we're turning, rotate the transform in that direction.
		if(Mathf.Abs(turningVelocity) > 0f){
			transform.Rotate(Vector3.up * turningVelocity * turningSpeed * Time.deltaTime);
		}
	}

	//pick a waypoint that isn't the current one we're trying to get to.
	void SelectWaypoint(){
		Transform newPoint = nextPoint;

		// With a single waypoint that already is nextPoint, the loop stops at once and nextPoint
		// is kept.
		while(newPoint == nextPoint && (myWaypoints.Length > 1 || myWaypoints[0] != nextPoint)){
			newPoint = myWaypoints[Random.Range(0, myWaypoints.Length)];
		}

		nextPoint = newPoint;
	}
}
