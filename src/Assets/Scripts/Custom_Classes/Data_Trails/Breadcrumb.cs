/*
 * Holds one trail point (index, world position, direction and the Time.time it was made) and keeps
 * the shared TrailManager.instance.totalBreadcrumbs count in step.
 */
using UnityEngine;

[System.Serializable]
public class Breadcrumb
{
    public int id;
    public Vector3 location;
    public Vector3 direction;
    public float creationTime;
    public Breadcrumb(int index, Vector3 location, Vector3 direction)
    {
        // TrailManager.instance must exist before any crumb is built, and the count only stays
        // right if Decay runs once per constructed crumb.
        TrailManager.instance.totalBreadcrumbs ++;
        this.id = index;
        this.location = location;
        this.direction = direction;
        this.creationTime = Time.time;
    }

    public void Decay()
    {
        TrailManager.instance.totalBreadcrumbs --;
    }

    public void PrintMe()
    {
        Debug.Log(
              "Breadcrumb: \n"
            + "Location = " + this.location + "\n"
            + "Direction = " + this.direction + "\n"
            + "Creation Time (sec) = " + this.creationTime.ToString());

        Debug.DrawRay(location, Vector3.up);
    }
}
