/*
 * Ties a NavMeshLink to a Cinemachine dolly track, so an agent crossing the link can ride the cart
 * along the path. In the editor, the link's ends are snapped to the path's ends. StartFrom places
 * the cart at the end nearest the agent and sets forwardMultiplier to +1 or -1. UpdateCartSpeed
 * scales the cart speed by that multiplier, and IsFinished checks the cart against the far end and
 * zeroes the multiplier when it gets there. StartFrom therefore has to run before the other two.
 */
using UnityEngine;
using UnityEngine.AI;
using Cinemachine;

public class DollyTrackNavLink : MonoBehaviour
{
	public enum DollyTrackType
	{
		BalanceBeam = 1,
		Sidle
	}

	public NavMeshLink myNavMeshLink;
	public CinemachinePathBase myPath;
	public CinemachineDollyCart myCart;
	public DollyTrackType myDollyTrackType;
	private Vector3 tempPosition;
	private Quaternion tempRotation;

	/// <summary>
	/// Runs in the editor whenever inspector values change; it keeps myPath matched to the cart's
	/// path before realigning the link.
	/// </summary>
	public void OnValidate()
	{
		if (myNavMeshLink == null)
			myNavMeshLink = GetComponent<NavMeshLink>();
		if (myCart != null) {
			if (myPath == null || myPath != myCart.m_Path)
				myPath = myCart.m_Path;
		}
		Align();
	}

	[ContextMenu("Align")]
	public void Align()
	{
		if (myPath != null && myNavMeshLink != null) {
			// Each path end is converted into this object's local space, and each axis is then
			// multiplied by the link transform's lossy scale before it is written to the link.
			tempPosition = transform.InverseTransformPoint(myPath.EvaluatePosition(myPath.MinPos));
			if (myNavMeshLink.startPoint != tempPosition)
				myNavMeshLink.startPoint = new Vector3(tempPosition.x * myNavMeshLink.transform.lossyScale.x, tempPosition.y * myNavMeshLink.transform.lossyScale.y, tempPosition.z * myNavMeshLink.transform.lossyScale.z);

			tempPosition = transform.InverseTransformPoint(myPath.EvaluatePosition(myPath.MaxPos));
			if (myNavMeshLink.endPoint != tempPosition)
				myNavMeshLink.endPoint = new Vector3(tempPosition.x * myNavMeshLink.transform.lossyScale.x, tempPosition.y * myNavMeshLink.transform.lossyScale.y, tempPosition.z * myNavMeshLink.transform.lossyScale.z);
		}
	}

	public float forwardMultiplier { get; private set; }

	public void UpdateCartSpeed(float newSpeed)
	{
		if (myCart != null)
			myCart.m_Speed = newSpeed * forwardMultiplier;
		else
			forwardMultiplier = 0f;
	}

	public bool IsFinished()
	{
		bool _isFinished = false;
		// A missing cart or path, or a zero multiplier, counts as finished at once.
		if (myCart != null && myPath != null && forwardMultiplier != 0f) {
			if (forwardMultiplier > 0f)
				_isFinished = (myCart.m_Position >= myPath.MaxUnit(myCart.m_PositionUnits));
			else if (forwardMultiplier < 0f)
				_isFinished = (myCart.m_Position <= myPath.MinUnit(myCart.m_PositionUnits));
		}
		else
			_isFinished = true;

		if (_isFinished)
			forwardMultiplier = 0f;
		return _isFinished;
	}

	public void StartFrom(Vector3 startPosition)
	{
		startPosition = transform.InverseTransformPoint(startPosition);

		Debug.Log(string.Format("input position: {0}, start position: {1}, end position: {2}",
			startPosition, myNavMeshLink.startPoint.ToString(), myNavMeshLink.endPoint.ToString()));

		if (Vector3.Distance(startPosition, myNavMeshLink.startPoint) < Vector3.Distance(startPosition, myNavMeshLink.endPoint))
		{
			myCart.m_Position = myPath.MinPos;
			Debug.Log(string.Format("Min position: {0}, Actual Position: {1}",
				myPath.MinPos.ToString(), myCart.m_Position));
			forwardMultiplier = 1f;
		}
		else
		{
			myCart.m_Position = myPath.PathLength;
			Debug.Log(string.Format("Max position: {0}, Actual Position: {1}",
				myPath.MaxPos.ToString(), myCart.m_Position));
			forwardMultiplier = -1f;
		}

		myCart.m_Speed = 0f;
	}
}
