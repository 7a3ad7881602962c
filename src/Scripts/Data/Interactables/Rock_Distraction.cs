/*
 * A Rock variant that flies at its target until it collides with anything. It then disappears and,
 * if it hit a DumbNavMeshAI, makes that AI angry and sends its agent to distractionTarget.
 */
using UnityEngine;
using UnityEngine.AI;

public class Rock_Distraction : Rock
{
	public Transform distractionTarget = null;
	/// <summary>
	/// Unlike Rock, this Start does not fetch myRigidBody, so it must already be set for Update to
	/// move the rock.
	/// </summary>
	void Start()
    {
		gameObject.SetActive(false);
	}
    void Update()
    {
		if (target != null && myRigidBody != null)
		{
			Vector3 targetPos = target.position;
			targetPos.y++;
			myRigidBody.velocity = (targetPos - transform.position).normalized * speed;
		}
	}
	protected override void OnCollisionEnter(Collision collision)
	{
		if(debug) Debug.Log("Rock.OnCollisionEnter(" + collision.transform.name + ")");
		target = null;
		gameObject.SetActive(false);

		DumbNavMeshAI tempAI = collision.transform.GetComponent<DumbNavMeshAI>();
		if(tempAI != null)
		{
			tempAI.SetStatus(BaseAI.AIStatus.Angry);
			if(tempAI.myAgent != null && distractionTarget != null)
			{
				tempAI.myAgent.destination = distractionTarget.position;
			}
		}
	}
}
