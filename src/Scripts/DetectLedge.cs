/*
 * Draws debug lines each frame for a wall in front of the object. A sphere cast probes forward
 * from just above the object. On a hit, two side rays check whether the wall also continues at
 * fixed distances left and right of the hit point. The results are drawn only with Debug.DrawLine,
 * so they change nothing in play and appear only in the editor's views.
 */
using UnityEngine;

public class DetectLedge : MonoBehaviour
{
    public float maxWallDistance = 1f;
    public float leftCheckDistance = .5f;
    public float rightCheckDistance = .5f;
    public float maxVerticalCheckDistance = 1f;
    public float sphereRadius = .3f;
    public LayerMask collideWith;

    void Update()
    {
        FindWall();
    }


    private void FindWall()
    {
        // The start point is raised along local up by lossyScale.x and pulled back by
        // sphereRadius. Starting the sphere behind the object lets it still catch a surface
        // already close to the object's front.
        Vector3 startPoint = transform.position + transform.up * transform.lossyScale.x + transform.forward * -1f * sphereRadius;
        RaycastHit centerWall;

        Ray ray = new Ray(startPoint, transform.forward);
        // Blue marks a hit and cyan a miss. A hit returns early, so only one of the two lines is
        // drawn.
        if (Physics.SphereCast(ray, sphereRadius, out centerWall, maxWallDistance, collideWith))
        {
            Debug.DrawLine(startPoint, startPoint + transform.forward * maxWallDistance, Color.blue);

            DrawWallLine(centerWall, Color.white);

            return;
        }
        Debug.DrawLine(startPoint, startPoint + transform.forward * maxWallDistance, Color.cyan);
    }

    private void DrawWallLine(RaycastHit hitInfo, Color displayColor)
    {
        // The white span follows the hit object's right axis, not this object's: leftCheckDistance
        // to one side of the point and rightCheckDistance to the other.
        Debug.DrawLine(hitInfo.point - hitInfo.transform.right * leftCheckDistance, hitInfo.point + hitInfo.transform.right * rightCheckDistance, displayColor);

        RaycastHit wallCheck;
        Vector3 leftPoint = hitInfo.point - hitInfo.transform.right * leftCheckDistance;
        // Each side ray starts half of maxWallDistance behind its side point and runs
        // maxWallDistance forward. A hit draws a vertical tick reaching a quarter of the check
        // distance above and below the point, so a distance of 0.5 gives a tick 0.25 long.
        Vector3 startPoint = hitInfo.point - hitInfo.transform.right * leftCheckDistance + transform.forward * maxWallDistance * -1f / 2f;
        if (Physics.Raycast(new Ray(startPoint, transform.forward), out wallCheck, maxWallDistance, collideWith))
        {
            Debug.DrawLine(leftPoint - hitInfo.transform.up * leftCheckDistance / 4f, leftPoint + hitInfo.transform.up * leftCheckDistance / 4f, displayColor);
        }

        Vector3 rightPoint = hitInfo.point + hitInfo.transform.right * rightCheckDistance;
        startPoint = hitInfo.point + hitInfo.transform.right * rightCheckDistance + transform.forward * maxWallDistance * -1f / 2f;
        if (Physics.Raycast(new Ray(startPoint, transform.forward), out wallCheck, maxWallDistance, collideWith))
        {
            Debug.DrawLine(rightPoint - hitInfo.transform.up * rightCheckDistance / 4f, rightPoint + hitInfo.transform.up * rightCheckDistance / 4f, displayColor);
        }
    }

    private void DetermineTopOfWall(RaycastHit hitInfo)
    {
        Vector3 startPoint = hitInfo.point + transform.forward * maxWallDistance * -1f / 2f;
    }
}
