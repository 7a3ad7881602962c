/*
 * On any collision, a hit object carrying DumbNavMeshAI is set to Angry; any other collider
 * instead makes the NoiseManager singleton emit noise at this object's own position.
 */
using UnityEngine;

public class Aggrivator : MonoBehaviour
{
	public bool debug;

	protected virtual void OnCollisionEnter(Collision collision)
	{
		if(debug)
		{
			Debug.Log("Aggrivator.OnCollisionEnter(" + collision.transform.name + ")");
		}
		//if not dumbNavMeshAI, then make noise
		DumbNavMeshAI navAI = collision.transform.GetComponent<DumbNavMeshAI>();
		if(navAI != null)
		{
			navAI.SetStatus(BaseAI.AIStatus.Angry);
		}
		else
		{
			Singleton<NoiseManager>.instance.MakeNoiseAt(transform.position, 30);
		}
	}
}
