/*
 * Declares the footstep and breadcrumb method names used by TrailMaker with empty bodies, so calls
 * to them on this object do nothing.
 */
using UnityEngine;

public class TrailFaker : MonoBehaviour
{
    void RightFootBreadcrumb()
    {
    }
    void LeftFootBreadcrumb()
    {
    }

    void CreateBreadcrumb()
    {
    }
    void CreateBreadcrumb(Vector3 position)
    {
    }

    void AddBreadcrumb(Vector3 position, Vector3 direction, float breadcrumbModifier, float scentModifier)
    {
    }
    private void ClimbingLadderAnimationRung()
    {
    }
}
