using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Trail
{
    public int index;       // Our unique identifier from this trail.
    public TrailType type;  // The kind of thing leaving this trail

    private bool finalized; // Has this finished being created, or could we add new breadcrumbs?

    private int nextBreadcrumbIndex;    // The index to use for our next Breadcrumb
    public List<Breadcrumb> myBreadcrumbs; // The breadcrumbs that make up this Trail.

    public Trail(int index, TrailType type)
    {
        this.index = index;
        this.type = type;

        myBreadcrumbs = new List<Breadcrumb>();

        finalized = false;
    }

    public bool IsFinalized()
    {
        return finalized;
    }
    public void FinalizeTrail()
    {
        finalized = true;
    }


    public void AddBreadcrumb(Vector3 location, Vector3 direction, float lifetimeModifier)
    {
        if(myBreadcrumbs != null)
        {
            // Breadcrumb ids count up per trail and are not reset by Decay, so an id is never
            // reused within a trail.
            Breadcrumb newCrumb = new Breadcrumb(nextBreadcrumbIndex, location, direction);
            myBreadcrumbs.Add(newCrumb);
            nextBreadcrumbIndex++;
            // Listeners are told only after the crumb is already in the list.
            TrailManager.instance.PublicNewBreadcrumb(this, newCrumb, lifetimeModifier);
        }
        else
        {
            Debug.LogError("Trail with index " + index + " has null breadcrumb list!");
        }
    }

    /// <summary>
    /// Linear search. It returns null when no crumb has this id, including crumbs already removed.
    /// </summary>
    public Breadcrumb GetBreadcrumbByID(int breadcrumbID)
    {
        foreach(Breadcrumb each in myBreadcrumbs)
        {
            if(each.id == breadcrumbID)
            {
                return each;
            }
        }
        return null;
    }

    public void Decay()
    {
        foreach(Breadcrumb crumb in myBreadcrumbs)
        {
            crumb.Decay();
        }

        // Empties the trail but does not finalize it.
        myBreadcrumbs.Clear();
    }

    public void PrintMe()
    {
        Debug.Log("Trail: \n" + 
            "Index = " + index + "\n" +
            "My Breadcrumbs Count = " + myBreadcrumbs.Count
            );

        for(int i=0; i<myBreadcrumbs.Count; i++)
        {
            myBreadcrumbs[i].PrintMe();
        }
    }
}
