/*
 * Holds the inspector-set data for one mole dig point and its paired exit point. Its reference
 * transform falls back to this object when no alignment transform is set.
 */
using UnityEngine;
using UnityEngine.AI;
using Cinemachine;

public class MoleDigInfo : MonoBehaviour
{
	public enum DigType
	{
		None = -1,
		Floor = 0,
		Wall = 1,
		Ceiling = 2,
	}

	public DigType myDigType;
	public OffMeshLink myOffMeshLink;
	public CinemachinePath myPath;
	public CinemachineDollyCart myCart;
	public MoleDigInfo exitInfo;
	public float cartStartingPosition;
	public Transform referenceTransform
	{
		get
		{
			if (alignmentTransform != null)
				return alignmentTransform;
			return transform;
		}
	}
	[SerializeField]
	private Transform alignmentTransform;
}
