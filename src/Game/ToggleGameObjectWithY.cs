/*
 * Holds a single target GameObject reference and declares no methods.
 */
using UnityEngine;

public class ToggleGameObjectWithY : MonoBehaviour
{
	public GameObject target;
    
}
