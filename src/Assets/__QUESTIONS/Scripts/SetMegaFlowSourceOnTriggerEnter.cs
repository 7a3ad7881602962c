/*
 * Declares an empty component that has no fields or methods.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class SetMegaFlowSourceOnTriggerEnter : MonoBehaviour {
}
