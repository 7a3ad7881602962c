/*
 * One grid cell of a level-of-detail system. It holds LODGroups and a Unity CullingGroup whose
 * bounding sphere sits on the cell centre, and forces every held LODGroup to the distance band
 * that the culling group reports for the main camera. Callers fill it with InitializeLODGroupList
 * and AddAssetToManage, then call InitialiseCullingGroup. After that, band changes arrive through
 * the state-changed callback.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class LODHex
{

    public bool enabled = false;
    public CullingGroup myCullingGroup;
    private int maxLODGroups = 10000;
    public BoundingSphere[] boundingSpheresArray;

    /// <summary>
    /// The distance band from the culling group, used directly as the forced LOD level. A value of
    /// -1 hands the groups back to automatic LOD selection.
    /// </summary>
    public int currentDistanceIndex { get; private set; } = 0;
    public float[] distanceBounds;
    public Vector3 gridCenter;
    public Vector3 worldCenter;
    public float height;
    public float radius;
    public int verticalCount;

    public LODGroup[] myLODGroups;
    public int managedGroups = 0;

    //Index Info, you could put elsewhere
    public int totalIndex = 0;
    public int rowIndex = 0;
    public int columnIndex = 0;

    public void UpdatePositionals(Vector3 newGridPosition, Vector3 newWorldPosition, float newSize, float newHeight = -1, int newVCount = -1)
    {
        if (newGridPosition != gridCenter)
        {
            gridCenter = newGridPosition;
        }

        if (newWorldPosition != worldCenter)
        {
            worldCenter = newWorldPosition;
        }

        if (newSize != radius)
        {
            radius = newSize;
        }
    }

    public void InitializeLODGroupList()
    {
        myLODGroups = new LODGroup[maxLODGroups];
        managedGroups = 0;
    }

    public void AddAssetToManage(ref LODGroup newLOD)
    {
        if (myLODGroups == null || myLODGroups.Length < maxLODGroups)
        {
            myLODGroups = new LODGroup[maxLODGroups];
        }

        // Takes the first empty slot, so entries stay packed at the front and UpdateDistanceIndex
        // can walk only the first managedGroups slots. If every slot is filled, the group is not
        // added.
        for (int i = 0; i < myLODGroups.Length; i++)
        {
            if (myLODGroups[i] == null) //If this spot is available
            {
                myLODGroups[i] = newLOD;
                managedGroups++;
                break;
            }
        }
    }

    public void InitialiseCullingGroup()
    {

        // A cell with no assets gets no culling group, and any existing one is disposed.
        if (managedGroups > 0)
        {
            if (myCullingGroup == null)
            {
                myCullingGroup = new CullingGroup();
            }

            // Five spheres are allocated but only the first is set. The active count is clamped to
            // 1..5 from verticalCount: verticalCount 0 gives 1, and 8 gives 5.
            boundingSpheresArray = new BoundingSphere[5];

            if (radius > 0)
            {
                enabled = true;
                boundingSpheresArray[0] = new BoundingSphere(gridCenter, radius);
                myCullingGroup.SetBoundingSpheres(boundingSpheresArray);
                myCullingGroup.SetBoundingSphereCount(Mathf.Max(1, Mathf.Min(verticalCount, boundingSpheresArray.Length))); //lowest is 1, highest is vCount but no more than how many spheres we have
                myCullingGroup.targetCamera = Camera.main;
                // The bounds define the bands. With bounds {20, 50}, a sphere closer than 20 is
                // band 0, one between 20 and 50 is band 1, and one beyond 50 is band 2.
                myCullingGroup.SetBoundingDistances(distanceBounds);
                myCullingGroup.SetDistanceReferencePoint(myCullingGroup.targetCamera.transform);
                myCullingGroup.onStateChanged = CullingGroupStateChanged;
            }
        }
        else
        {
            enabled = false;
            DisableTotally();
        }
    }

    public void DisableOrEnable(bool newStatus)
    {
        if (myCullingGroup != null)
        {
            enabled = newStatus;
            myCullingGroup.enabled = newStatus;
            if (!enabled)
            {
                // ForceLOD with a negative value returns the LODGroups to Unity's own LOD
                // selection.
                UpdateDistanceIndex(-1);
            }
            else
            {
                // Reapplies the band that the first sphere currently reports, so re-enabling syncs
                // at once instead of waiting for the next change event.
                UpdateDistanceIndex(myCullingGroup.GetDistance(0));
            }

        }
    }

    public void DisableTotally()
    {
        UpdateDistanceIndex(-1);
        if (myCullingGroup != null)
        {
            // Dispose releases the native culling group. The field is nulled so that
            // InitialiseCullingGroup builds a new one.
            myCullingGroup.Dispose();
            myCullingGroup = null;
        }
    }

    public void CullingGroupStateChanged(CullingGroupEvent sphere)
    {
        // Acts only on band changes, so events that change visibility alone are ignored.
        if (sphere.currentDistance != currentDistanceIndex)
        {
            UpdateDistanceIndex(sphere.currentDistance);
        }
    }

    public void UpdateDistanceIndex(int newIndex)
    {
        currentDistanceIndex = newIndex;

        //Update our Managed LODGroups
        for (int i = 0; i < managedGroups; i++)
        {
            if (myLODGroups[i] != null)
            {
                // The band index becomes the LOD level: band 2 forces LOD 2 on every managed
                // group.
                myLODGroups[i].ForceLOD(currentDistanceIndex);
            }
        }
    }
}
