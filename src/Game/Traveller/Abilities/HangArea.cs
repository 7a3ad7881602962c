using Cinemachine;
using UnityEngine;

public class HangArea : MobilityArea
{
	public CinemachinePath	hangPath;
	public CinemachineDollyCart myCart;
	public CinemachineVirtualCameraBase myCamera;
	/// <summary>
	/// The distance, in path distance units, from either end that already counts as the end.
	/// </summary>
	private const float endBuffer = 0.5f;

	protected override void OnEnable()
	{
		// The base call must stay. It runs before the checkpoint handler is subscribed here.
		base.OnEnable();

		SaveManager.checkPointReset += SaveManager_checkPointReset;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		SaveManager.checkPointReset -= SaveManager_checkPointReset;
	}

	/// <summary>
	/// On a checkpoint reset the cart stops and the hang camera is turned off.
	/// </summary>
	private void SaveManager_checkPointReset()
	{
		if(myCart != null)
		{
			myCart.m_Speed = 0;
		}
		StopUsing();
	}

	/// <summary>
	/// Given a target world position, set the dolly cart position to the closest point on the dolly track
	/// </summary>
	public Vector3 SetCartToPosition(Vector3 targetPoint)
	{
		if(hangPath != null && myCart != null)
		{
			float newCartPosition = 0;
			//Find the nearest point on the dolly track to the target point
			newCartPosition = hangPath.FindClosestPoint(targetPoint, 0, -1, hangPath.m_Resolution);

			//Set the cart to this position on the track
			myCart.m_Position = hangPath.FromPathNativeUnits(newCartPosition, CinemachinePathBase.PositionUnits.Distance);

			//Return the world position corresponding to this position on the track
			return hangPath.EvaluatePosition(newCartPosition);
		}
		else
		{
			// Without a path or a cart, the area's own position is returned and the cart is not
			// moved.
			return transform.position;
		}
	}

	public void UpdateCartSpeed(float newSpeed)
	{
		if(myCart != null)
		{
			myCart.m_Speed = newSpeed;
		}
	}

	/// <summary>
	/// Is the player at either end of the dolly path, given the dolly cart's current speed
	/// </summary>
	public bool AtEndOfPathByCartSpeed()
	{
		// With no cart, the player is treated as being at the end.
		bool atEndOfPath = true;

		if(myCart != null)
		{
			atEndOfPath = AtEndOfPath(myCart.m_Speed);
		}
		
		return atEndOfPath;
	}

	/// <summary>
	/// Is the player at either end of the dolly path, given a hypothetical speed
	/// </summary>
	public bool AtEndOfPath(float newSpeed)
	{
		bool atEndOfPath = false;

		if (myCart != null && hangPath != null)
		{
			// Looped tracks don't have ends
			if (!hangPath.Looped)
			{
				//If speed is positive and cart position is at max, or if speed is negative and cart position is at min, we're at the end
				if(newSpeed > 0f)
				{
					// For example, with a path 10 long, moving forward counts as at the end from
					// position 9.5 onward.
					atEndOfPath = myCart.m_Position >= (hangPath.MaxUnit(CinemachinePathBase.PositionUnits.Distance) - endBuffer);
				}
				else if(newSpeed < 0f)
				{
					atEndOfPath = myCart.m_Position <= (hangPath.MinUnit(CinemachinePathBase.PositionUnits.Distance) + endBuffer);
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			// A missing cart or path counts as being at the end.
			atEndOfPath = true;
		}

		return atEndOfPath;
	}

	public void StartUsing()
	{
		if(myCamera != null)
		{
			myCamera.gameObject.SetActive(true);
		}
	}

	public void StopUsing()
	{
		if(myCamera != null)
		{
			myCamera.gameObject.SetActive(false);
		}
	}
}
