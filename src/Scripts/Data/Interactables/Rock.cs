/*
 * A thrown projectile that, once activated with a target, is steered each frame toward a point one
 * unit above that target. It deactivates either on reaching that point or on hitting something not
 * tagged Interactable.
 */
using UnityEngine;

public class Rock : Aggrivator
{
	#region Variables
	public Rigidbody myRigidBody = null;
	public Transform target = null;
	public float speed = 0f;
	#endregion
	void Start()
    {
        myRigidBody = gameObject.GetComponent<Rigidbody>();

		gameObject.SetActive(false);
    }
    void Update()
    {
		if (target != null && myRigidBody != null)
		{
			Vector3 targetPos = target.position;
			targetPos.y++;
			myRigidBody.velocity = (targetPos - transform.position).normalized * speed;

			// Within 3 units the rock vanishes and makes a noise at its position instead of
			// striking.
			if (Vector3.Distance(transform.position, targetPos) < 3f)
            {
				target = null;
				gameObject.SetActive(false);
				NoiseManager.instance.MakeNoiseAt(transform.position, 30);
			}
		}
	}
	protected override void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.tag != "Interactable")
		{
			base.OnCollisionEnter(collision);
			if(debug) Debug.Log("Rock.OnCollisionEnter(" + collision.transform.name + ")");
			target = null;
			gameObject.SetActive(false);
		}
	}
}
