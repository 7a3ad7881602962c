using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Update calls Think every frame, but the state is re-decided only once Time.time passes
/// thinkNext. The front of myBehaviours is the behaviour being acted on.
/// </summary>
public class Base_AI : MonoBehaviour
{
    /*
     * Overview:
     * 				Basic Timer-based Think() private method polling state, behaviours, and acts on current behaviour at intervals.
     */

    public bool debug = false;

    //General purpose
    public AIEnum.AIRace aIRace = AIEnum.AIRace.Rat;
	public Base_AIContainer myContainer;

	//VARIABLES
	//VARIABLES - TYPE
	[Header("Character Primary Stats")]
	public string AIName = "AI";

	//VARIABLES - STATE & BEHAVIOURS
	[Header("State & Behaviour Management")]
	public AIEnum.AIState myState = AIEnum.AIState.none;
	public List<AIEnum.AIBehaviours> myBehaviours;
	public float thinkNext = 0;
	public float timeBetweenThink = 1f;
	/// <summary>
	/// The front of myBehaviours, or none when the list is null or empty.
	/// </summary>
	public AIEnum.AIBehaviours currentBehaviour
	{
		get
		{
			if (myBehaviours != null && myBehaviours.Count > 0)
			{
				return myBehaviours[0];
			}
			else
			{
				return AIEnum.AIBehaviours.none;
			}
		}
	}

	//VARIABLES - MOVEMENT
	[Header("Movement")]
	public AIEnum.NavigationSpeed myNavigationSpeed;
	public float AISlowSpeedModifier = 1f;
	public float AINormalSpeedModifier = 2f;
	public float AIFastSpeedModifier = 2.5f;
	public float AIVeryFastSpeedModifier = 4f;
	[Tooltip("Speed multiplier that can be manipulated for stats like warmth")]
	public float AIGeneralSpeeedModifier = 1f;
	[Tooltip("Speed override used for setting speed with AI Targets")]
	public float AICustomSpeedModifier;
	public float AITurnSpeed = 100f;
	/// <summary>
	/// Wander only reads index 0, so random turns stay within ±40 degrees.
	/// </summary>
	List<int> turningRadius = new List<int>();//Degrees
	public float timeBetweenWander = 2f;

	public float heading;
	float timeToNextWander;

	float internal_m_TerrainSpeedModifier = 1f;

	/// <summary>
	/// Setting this also calls the UpdateSpeed hook so subclasses can reapply speed.
	/// </summary>
	public float m_TerrainSpeedModifier
	{
		get
		{
			return internal_m_TerrainSpeedModifier;
		}
		set
		{
			internal_m_TerrainSpeedModifier = value;
			UpdateSpeed();
		}
	}

	protected virtual void UpdateSpeed()
    {

    }

	public float currentSpeed
	{
		get
		{
			return CalculateCurrentSpeed(myNavigationSpeed);
		}
	}

	public bool hasDestination
	{
		get
		{
			return false;
		}
	}

	//VARIABLES - ANIMATOR
	//Animator Bool names
	protected const string animatorTalkingBoolName = "Talking";
	protected const string animatorLaughingBoolName = "Laughing";
	protected const string animatorReadingBoolName = "Reading";
	//Current animator
	protected Animator m_Animator;

	public Animator myAnimator
	{
		get
		{
			return m_Animator;
		}
	}

	/* Custom Delegates */
	public delegate void AiStateChanged(Base_AI theAI, AIEnum.AIState state, AIEnum.AIBehaviours behaviour);
	/// <summary>
	/// Static, so one subscriber hears state changes from every AI.
	/// </summary>
	public static event AiStateChanged aiStateChanged;

	public void ExternalForceThink()
	{
		ForceThink();
	}

	public virtual void ExternalForceReset(bool removeCurrentTarget)
	{
		ResetAI();
	}

	//CONSTRUCTION & DESTRUCTION
	protected virtual void OnEnable()
	{
		//IMPORTED FROM VISITOR AI SYSTEM
		if (myContainer != null)
		{
			myContainer.Register (this);
		}
	}


	protected virtual void OnDisable()
	{
		//IMPORTED FROM VISITOR AI SYSTEM
		if (myContainer != null)
		{
			myContainer.Unregister (this);
		}
	}

	// Use this for initialization
	protected virtual void Start()
	{
		myState = AIEnum.AIState.none;
		// The first decision is delayed by one timeBetweenThink interval.
		thinkNext = Time.time + timeBetweenThink;

		// This replaces any behaviours assigned in the inspector.
		myBehaviours = new List<AIEnum.AIBehaviours>();

		//Set up list of turning radii for wandering
		//Hard Turns
		turningRadius.Add(40);
		turningRadius.Add(15);

		//Soft Turns
		turningRadius.Add(20);
		turningRadius.Add(25);

		//No Turns
		turningRadius.Add(45);
	}

	// Update is called once per frame
	protected virtual void Update()
	{
		RunAI();
	}

	protected virtual void RunAI()
	{
		Think ();
		ChooseBehaviour ();
	}

	protected virtual void Think()
	{
		if (thinkNext < Time.time)
		{
			DecideAIState();
		}
	}

	protected virtual void DecideAIState()
	{
		DecideAIState(false);
	}

	protected virtual void DecideAIState(bool force)
	{

		//This checks that we're allowed to change, the calls that force that
		AIEnum.AIState newState = UpdateAIState();

		//Figure out the highest priority (setting one to higher priority than another...)
		newState = (AIEnum.AIState)Mathf.Max ((int)myState, (int)newState);

		// Forcing rebuilds behaviours even when the state is unchanged. The exit hook runs only on
		// a real change.
		if (newState!=myState || force)
        {
			if (newState != myState)
            {
				GracefullyExitState(myState);
            }

			myState = newState;

			//If we're forcing
			ClearBehaviours();
			SetBehaviours();

			NewAIState();

			//If we have behaviours, we have activity and should call the delegate to inform the outside world
			if (myState != AIEnum.AIState.none)
			{
				if(aiStateChanged!=null)
					aiStateChanged(this, myState, (myBehaviours.Count>0) ? myBehaviours[0] : AIEnum.AIBehaviours.none);
			}
		}

		//Then schedule the next think
		thinkNext = Time.time + timeBetweenThink;
	}



    protected virtual AIEnum.AIState UpdateAIState()
    {
		return AIEnum.AIState.wander;
	}

	protected virtual void NewAIState()
    {
        //////////////////////////////////////////////////
        //Inform the AI UI Manager
        if (myBehaviours.Count > 0)
        {
			// Requires the WorldspaceIconManager singleton to exist.
			Singleton<WorldspaceIconManager>.instance.NewAIState(this, myState, myBehaviours[0]);
		}
        else
        {
			Singleton<WorldspaceIconManager>.instance.NewAIState(this, myState, AIEnum.AIBehaviours.none);
		}
	}

	protected virtual void GracefullyExitState(AIEnum.AIState prevState)
    {
    }


	protected virtual void ResetAI()
    {
		if (debug)
			Debug.Log("Base_AI.ResetAI()",this);

		GracefullyExitState(myState);

		myState = AIEnum.AIState.none;

		ClearBehaviours();
	}

	/// <summary>
	/// Pops the front behaviour. If that empties the list while a state is active, listeners get
	/// none and the AI resets. An already empty list resets directly. The icon manager is always
	/// told at the end.
	/// </summary>
	protected virtual void RemoveCurrentBehaviour()
    {
		if (debug)
			Debug.Log("Base_AI.RemoveCurrentBehaviour()", this);

		if (myBehaviours == null)
			myBehaviours = new List<AIEnum.AIBehaviours>();

		if (myBehaviours.Count > 0)
		{
			myBehaviours.RemoveAt(0);

			//Announce new behaviour OR reset
			if (myState != AIEnum.AIState.none)
			{
				if (myBehaviours.Count > 0)
                {
					if (aiStateChanged != null)
						aiStateChanged(this, myState, myBehaviours[0]);
                }
				else
                {
					if (aiStateChanged != null)
						aiStateChanged(this, myState, AIEnum.AIBehaviours.none);

					ResetAI();
				}
			}
		}
		else
        {
			ResetAI();
        }

		NewAIState();
	}

    protected virtual void ClearBehaviours()
    {
		myBehaviours.Clear();
    }

	protected virtual void SetBehaviours()
    {
		switch (myState)
		{
			case AIEnum.AIState.none:
				break;
			case AIEnum.AIState.wander:
				{
					myBehaviours.Add(AIEnum.AIBehaviours.wander);
					break;
				}
            default:
                break;
		}
	}

	protected virtual void ChooseBehaviour()
	{
		if (myBehaviours.Count > 0)
		{
			Act(myBehaviours[0]);
		}
	}

	protected virtual void Act(AIEnum.AIBehaviours behaviour)
	{

		if (behaviour == AIEnum.AIBehaviours.wander)
		{
			Wander ();
		}
		else
        {
			Debug.LogWarning("An AI was asked to act on an unsupported behaviour!", this);
        }
	}

	//For Act2 where we want to skip the time checks so AI is responsive
	protected virtual void ForceThink()
    {
		DecideAIState(true);
    }

	//BEHAVIOURS
	protected virtual void Wander()
	{
		if (timeToNextWander < Time.time)
		{
			timeToNextWander = Time.time + timeBetweenWander;
			// Every timeBetweenWander seconds the heading turns by a random amount.
			AdjustHeading((RandomDirection(turningRadius[0]))); // Once every X seconds, pick a new direction
		}
		// Wandering always moves at Regular speed.
		myNavigationSpeed = AIEnum.NavigationSpeed.Regular;
		MoveAlongHeading();
	}

	/// <summary>
	/// Returns a value in [-maxTurnRadius, maxTurnRadius], e.g. 40 with randomPick 0.5 gives 20 or
	/// -20.
	/// </summary>
	protected float RandomDirection(float maxTurnRadius)
    {
		//Gets the direction that the AI should turn...

		float randomPick = UnityEngine.Random.value;//Range is from 0.0-1.0
		float directionPick = UnityEngine.Random.value;
		float toReturn = randomPick * maxTurnRadius;

		//50% chance to turn left
		if (directionPick > 0.5)
		{
			toReturn *= -1f;
		}

		return toReturn;
	}

	protected void SetHeadingByDestination(Vector3 destination)
    {
		//Gets the angle towards the destination
		heading = Vector3.Angle(Vector3.forward, Vector3.ProjectOnPlane(destination - transform.position, Vector3.up));

		if (transform.position.x > destination.x)
		{
			heading = (360 - heading);
		}
    }

	protected void AdjustHeading(float turn)
	{
		//Turning must be added in degrees
		//
		heading += turn;
		// C# % keeps the sign, so adding 360 keeps turns down to -360 positive, e.g. 10 - 40 =
		// -30, then 330.
		heading += 360;//Keep the heading positive before the modulo
		heading %= 360;
	}

	protected void MoveAlongHeading()
	{
		//If you don't use this line, can repeatedly spin/wiggle around... THIS IS NECESSARY. This sets the initial quaternion facing of the object. It's not the facing that will "move" you. It's reliant upon forward vector.
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0f, heading, 0f)), Time.deltaTime);

		//currentSpeed - Abstracted so this particular class is unrelated to the navigation variables.
		float actingSpeed = currentSpeed;
		// Translate is in local space, so movement follows the current facing, which lags behind
		// heading.
		transform.Translate(Vector3.forward * Time.deltaTime * actingSpeed);
	}

	protected virtual float CalculateCurrentSpeed(AIEnum.NavigationSpeed myMode)
	{
		// E.g. Regular 2 × terrain 1 × general 1 = 2 units per second. An unmatched mode gives 0,
		// so the AI stops.
		return (CurrentSpeedModeModifier(myMode) * m_TerrainSpeedModifier * AIGeneralSpeeedModifier);
	}


	public virtual float CurrentSpeedModeModifier(AIEnum.NavigationSpeed myMode)
	{
		float toReturn = 0f;

		switch (myMode)
		{
			//Abstract to globals
			case AIEnum.NavigationSpeed.Slow:
				toReturn = AISlowSpeedModifier;
				break;

			case AIEnum.NavigationSpeed.Regular:
				toReturn = AINormalSpeedModifier;
				break;

			case AIEnum.NavigationSpeed.Fast:
				toReturn = AIFastSpeedModifier;
				break;

			case AIEnum.NavigationSpeed.VeryFast:
				toReturn = AIVeryFastSpeedModifier;
				break;

			case AIEnum.NavigationSpeed.OverrideFromTarget:
				toReturn = AICustomSpeedModifier;
				break;
		}

		return toReturn;
	}

	//A quick temporary measure until /pathfinding/
	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Walls")
		{
			if (debug)
				Debug.Log("Hit a Wall");

			// The angle (0–180) between the wall's forward and the push-away vector is added to
			// heading, and rotation snaps instead of easing.
			float dir = Vector3.Angle(collision.transform.forward, transform.position - collision.contacts[0].point);
			AdjustHeading(dir);
			transform.rotation = Quaternion.Euler(new Vector3(0f, heading, 0f));
		}
	}

    protected virtual void UpdateAnimator(Vector3 move)
	{
		//Update animator for Rat animations
		if (m_Animator != null && aIRace == AIEnum.AIRace.Rat)
        {
			// update the animator parameters
			m_Animator.SetFloat("Forward", move.z * m_TerrainSpeedModifier, 0.1f, Time.deltaTime);
			// Turn is the move direction's angle in radians.
			m_Animator.SetFloat("Turn", Mathf.Atan2(move.x, move.z), 0.1f, Time.deltaTime);
			m_Animator.SetBool("Crouch", false);
			m_Animator.SetBool("OnGround", true);
			if (move.magnitude > 0)
            {
				m_Animator.speed = 1;
            }
            else
            {
				m_Animator.speed = 1;
            }
        }
    }

	public void SetTalkingAnimation(AudioInteractions.AnimationType animationType)
    {

		if (myAnimator != null)
        {

			// Exactly one bool is set per type and None clears all three. Other values leave the
			// animator unchanged.
			switch (animationType)
            {
				case AudioInteractions.AnimationType.None:
					myAnimator.SetBool(animatorTalkingBoolName, false);
					myAnimator.SetBool(animatorLaughingBoolName, false);
					myAnimator.SetBool(animatorReadingBoolName, false);
					break;
				case AudioInteractions.AnimationType.Talk:
					myAnimator.SetBool(animatorTalkingBoolName, true);
					myAnimator.SetBool(animatorLaughingBoolName, false);
					myAnimator.SetBool(animatorReadingBoolName, false);
					break;
				case AudioInteractions.AnimationType.Laugh:
					myAnimator.SetBool(animatorTalkingBoolName, false);
					myAnimator.SetBool(animatorLaughingBoolName, true);
					myAnimator.SetBool(animatorReadingBoolName, false);
					break;
				case AudioInteractions.AnimationType.Read:
					myAnimator.SetBool(animatorTalkingBoolName, false);
					myAnimator.SetBool(animatorLaughingBoolName, false);
					myAnimator.SetBool(animatorReadingBoolName, true);
					break;
				default:
					break;
            }
        }
	}
}
