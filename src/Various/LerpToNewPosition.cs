/*
 * Moves this object from where it stood when enabled to targetPosition over travelTime seconds,
 * then snaps to the target and disables itself.
 */
using UnityEngine;

public class LerpToNewPosition : MonoBehaviour
{
    public Vector3 targetPosition;
    private Vector3 startPosition;
    public float travelTime;
    public float currentTime;

    private void OnEnable()
    {
        startPosition = transform.position;
        currentTime = 0f;
    }

    private void Update()
    {
        if (currentTime < travelTime)
        {
            // Vector3.Slerp treats positions as vectors from the world origin, so the path curves
            // around the origin instead of running straight; with travelTime 2 and 0.5 seconds
            // elapsed, the blend is 0.25.
            transform.position = Vector3.Slerp(startPosition, targetPosition, currentTime / travelTime);
            currentTime += Time.deltaTime;
        }
        else
        {
            transform.position = targetPosition;
            this.enabled = false;
        }
    }
}
