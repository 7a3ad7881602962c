/*
 * Tests whether a point lies inside a collider by casting a ray from the point toward the
 * collider's bounds center against that collider alone. Hitting nothing counts as inside.
 */
using UnityEngine;

public class ColliderExtras : MonoBehaviour
{
    public static bool IsInside(Collider test, Vector3 point) {
        Vector3 extraPoint = test.bounds.center - point;
        Ray ray = new Ray(point, extraPoint);
        Debug.DrawLine(point, extraPoint);
        RaycastHit tempHit;
        return !test.Raycast(ray, out tempHit, extraPoint.magnitude);
    }
}
