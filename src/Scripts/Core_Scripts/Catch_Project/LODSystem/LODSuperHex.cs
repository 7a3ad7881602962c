/*
 * Groups hex cells into a larger cell. It records a centre, grid indices and a fixed-capacity list
 * of member hex indices, and forwards a bounding-sphere count to its culling group. Indices are
 * added with AddHexLODIndex after InitialiseHexLODArray, and membership is queried with
 * IsHexIndexWithin.
 */
using System;
using UnityEngine;

[Serializable]
public class LODSuperHex
{

    public CullingGroup myCullingGroup { get; private set; }
    public BoundingSphere[] boundingSpheresArray;
    private int _boundingSpheresCount;
    public int boundingSpheresCount
    {
        get
        {
            return _boundingSpheresCount;
        }
        set
        {
            // The new count reaches the culling group only when it differs and fits the sphere
            // array. The backing value is stored in every case.
            if(_boundingSpheresCount != value && boundingSpheresArray != null && boundingSpheresArray.Length >= value)
            {
                if(myCullingGroup != null)
                {
                    myCullingGroup.SetBoundingSphereCount(value);
                }
            }
            _boundingSpheresCount = value;
        }
    }
    public Vector3 center { get; private set; }
    public float height { get; private set; }
    public float size { get; private set; }
    public int verticalCount { get; private set; }
   
    public int rowIndex;
    public int columnIndex;
    public int superHexIndex;

    public void UpdatePositionals(Vector3 newPosition, float newHeight = -1, int newVCount = -1)
    {
        if (newPosition != center)
        {
            center = newPosition;
        }

    }

    public int[] myHexLODIndexes { get; private set; }
    public int hexCount { get; private set; }
    public void InitialiseHexLODArray(int maxCount)
    {
        // Resets the count, so older entries beyond hexCount are ignored by the lookups.
        myHexLODIndexes = new int[maxCount];
        hexCount = 0;
    }

    public void AddHexLODIndex(int newIndex)
    {
        if(myHexLODIndexes != null)
        {
            if (myHexLODIndexes.Length > 0)
            {
                // Additions beyond capacity are dropped silently: with maxCount 4, the fifth index
                // is ignored.
                if(hexCount < myHexLODIndexes.Length)
                {
                    myHexLODIndexes[hexCount] = newIndex;
                    hexCount++;
                }
            }
        }
    }

    public bool IsHexIndexWithin(int index)
    {
        bool result = false;
        if (myHexLODIndexes != null)
        {
            if (myHexLODIndexes.Length >= hexCount)
            {
                // Searches only the filled part, and returns false before InitialiseHexLODArray
                // has been called.
                for(int i = 0; i < hexCount; i++)
                {
                    if(myHexLODIndexes[i] == index)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }
}
