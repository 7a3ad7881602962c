/*
 * Provides a public method whose body is empty, so calling it does nothing.
 */
using UnityEngine;

public class ReturnToMainMenuAnalyticsCaller : MonoBehaviour
{
	public void MakeAnalyticsCall()
	{
	}
}
