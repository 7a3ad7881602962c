/*
 * Moves a Cinemachine dolly cart to the point on its path nearest a target, which can be the
 * player, tracked through the character-set event. It moves every frame, or at most once per
 * moveTimeInterval seconds. Moves smaller than minDistanceToMove are skipped.
 */
using Cinemachine;
using UnityEngine;

public class DollyCartFollowTarget : MonoBehaviour
{
	public CinemachineDollyCart myCart;
	public Transform target;
	public float offset = 0;
	public float minDistanceToMove = 0;

	public float currentPosition = 0;

	/// <summary>
	/// Zero or negative means a move every frame; 0.5 means at most two moves a second.
	/// </summary>
	public float moveTimeInterval = -1;
	private float nextMoveTime = 0;

	public bool automaticallyTargetPlayer = false;

	private void OnEnable()
	{
		if(automaticallyTargetPlayer)
		{
			if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
			{
				target = Singleton<PlayerManager>.instance.playerMovement.transform;
			}
			PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
		}
    }

	private void OnDisable()
	{
		if (automaticallyTargetPlayer)
		{
			PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
		}
	}

	private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        target = playerMovement.transform;
    }

	private void Update()
	{
		if(moveTimeInterval > 0)
		{
			if(Time.time > nextMoveTime)
			{
				Move();
				nextMoveTime = Time.time + moveTimeInterval;
			}
		}
		else
		{
			Move();
		}
	}

	private void Move()
	{
		if (myCart != null && myCart.m_Path != null && target != null)
		{
			// Searches the whole path (radius -1) with 10 steps per segment and adds offset in
			// path native units before converting to the cart's position units.
			float newPosition = myCart.m_Path.FromPathNativeUnits(myCart.m_Path.FindClosestPoint(target.position, 0, -1, 10) + offset, myCart.m_PositionUnits);
			// With minDistanceToMove 0.2, currentPosition 3.0 and newPosition 3.1, the cart stays
			// put.
			if (Mathf.Abs(currentPosition - newPosition) >= minDistanceToMove)
			{
				currentPosition = newPosition;
				myCart.m_Position = newPosition;
			}
		}
	}
}
