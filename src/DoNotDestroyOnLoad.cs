/*
 * Marks this GameObject to survive scene loads once its Start runs.
 */
using UnityEngine;

public class DoNotDestroyOnLoad : MonoBehaviour
{
	private void Start()
	{
		DontDestroyOnLoad(gameObject);
	}
}
