using UnityEngine;
using UnityEngine.AI;

public class RatAnimation : CharacterAnimation {

	#region Variables

	public Base_Sense_AI myAI;
	public NavMeshAgent myNavMeshAgent;

	protected const string a_defaultMovement = "Grounded";

	protected const string t_Startled = "Startle";
	protected const string a_Startled = "Startled";

	protected const string t_Listen = "Listen";
	protected const string b_Listening = "Listening";
	protected const string a_Listening = "Listening";

	bool listening;

	#endregion

	#region Misc Overrides

	/// <summary>
	/// resets animation
	/// </summary>
	public override void Reset()
	{
		// The Listening bool is cleared before the base reset.
		StopListening();
		base.Reset();
	}

	#endregion

	#region Startled Animation

	/// <summary>
	/// Cross fades into the startled animation state.
	/// </summary>
	public void Startle()
	{
		if (myAnimator != null)
		{
			myAnimator.CrossFadeInFixedTime(a_Startled, 0.25f);
		}
	}

	#endregion

	#region Listening Animation

	/// <summary>
	/// Used to engage a listening animation. Play Startled/listening animation.
	/// </summary>
	public void StartListening()
	{
		// The guard keeps repeated calls from firing the trigger again while already listening.
		if (!listening)
		{
			listening = true;
			if (myAnimator != null)
			{
				// interrupt motion
				myAnimator.SetTrigger(t_Listen);

				// use bool transition to hold animation until stop listening is called
				myAnimator.SetBool(b_Listening, listening);
			}
		}
	}

	/// <summary>
	/// Used to disengage a listening animation.
	/// </summary>
	public void StopListening()
	{
		if (listening)
		{
			// The flag clears even without an animator, so the next StartListening fires the
			// trigger again.
			listening = false;

			if (myAnimator != null)
			{
				myAnimator.SetBool(b_Listening, listening);
			}
		}
	}

	#endregion

}
