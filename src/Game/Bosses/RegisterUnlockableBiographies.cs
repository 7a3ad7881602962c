/*
 * On Start, calls Register on each entry of the serialized biography list, in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegisterUnlockableBiographies : MonoBehaviour
{
	[SerializeField] private List<UnlockBiographyData> myUnlockBiographyDatas;

	private void Start()
	{
		foreach(var data in myUnlockBiographyDatas)
		{
			data.Register();
		}
	}
}
