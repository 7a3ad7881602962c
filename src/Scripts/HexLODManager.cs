/*
 * Lays out a grid of hexagonal cells in the object's local space and gives each cell a LODHex that
 * manages the LODGroups nearest to it. The steps must run in order. UpdateCellSize derives spacing
 * from hexDiameter, CalculateRowSizes counts rows and columns from that spacing, and
 * CalculateHexPositions fills positionArray. NewHexPositions and AssignAssetsToHexes then read
 * those positions, and SetLODControlValue passes a flag to the hexes. OnValidate sizes both arrays
 * to maximumHexes and rebuilds the layout in the editor, and context-menu entries run the later
 * steps by hand.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class HexLODManager : MonoBehaviour
{
    /// <summary>
    /// About sqrt(3)/2, the ratio of a regular hexagon's flat-to-flat width to its corner-to-corner
    /// width.
    /// </summary>
    private const float hexFlatRadiusFactor = 0.866f;
    /// <summary>
    /// OnValidate sizes both arrays to this count, and CalculateHexPositions runs only while
    /// totalHexCount stays below the array length.
    /// </summary>
    private const int maximumHexes = 6000;

    [SerializeField] private float gridWidth = 1f;
    [SerializeField] private float gridLength = 1f;
    [SerializeField] private Vector3 gridCenter = Vector3.zero;
    /// <summary>
    /// The offset between grid space and the transform's local space, used by both point-conversion
    /// methods.
    /// </summary>
    [SerializeField] private Vector3 originCorner = Vector3.zero;

    [SerializeField] public LODHex[] normalHexes;
    public LODGroup[] assetsToManage;

    [SerializeField] private float hexDiameter = 0;
    public int mainHexColumnCount;
    public int secondaryHexColumnCount;
    public int hexRowCount;
    public int totalHexCount;
    [SerializeField] private bool showingHexGrid = false;
    [SerializeField] private bool changingHexGrid = false;

    /// <summary>
    /// Cell centres in grid space, stored row by row: all main columns of row 0, then the secondary
    /// columns of row 1, and so on.
    /// </summary>
    public Vector3[] positionArray;

    public float gridCellWidth;
    public float gridCellHeight;

    public float gridCellHalfWidth;
    public float gridCellTriangleHeight;

    static public float HexFlatRadiusFactor { get { return hexFlatRadiusFactor; } }
    static public int maxHexCount { get { return maximumHexes; } }

    /// <summary>
    /// The slot that HexReference hands out for indices past the end of normalHexes.
    /// </summary>
    LODHex nullHex;

    [SerializeField] private bool controlLODs;
    public float[] distanceValues;
    
    [SerializeField]
    private bool showRanges;

    /// <summary>
    /// All spacing is derived from the corner-to-corner diameter. With d = 2: radius 1, flat
    /// diameter 1.732, flat radius 0.866, cell height 3 and triangle height 0.5. This must run
    /// before CalculateRowSizes, which divides by flatDiameter and hexRadius.
    /// </summary>
    public void UpdateCellSize(float newValue)
    {
        hexDiameter = newValue;
        hexRadius = hexDiameter / 2f;

        flatDiameter = hexDiameter * HexFlatRadiusFactor;
        flatRadius = flatDiameter / 2f;

        gridCellWidth = flatDiameter;
        gridCellHalfWidth = flatRadius;

        gridCellHeight = 1.5f * hexDiameter;
        gridCellTriangleHeight = 0.5f * hexRadius;
    }

    public float hexRadius { get; private set; }

    public float flatDiameter { get; private set; }

    public float flatRadius { get; private set; }

    [ContextMenu("Toggle LOD Control")]
    public void ToggleLODControlValue()
    {
        SetLODControlValue(!controlLODs);
    }

    /// <summary>
    /// Reapplies the current flag, for example after it has been changed in the Inspector.
    /// </summary>
    public void SetLODControlValue()
    {
        SetLODControlValue(controlLODs);
    }

    /// <summary>
    /// Passes the flag to each non-null hex up to totalHexCount. The array must hold at least that
    /// many entries; otherwise only the field changes.
    /// </summary>
    public void SetLODControlValue(bool newValue)
    {
        Debug.Log("Set control LOD to " + newValue.ToString());

        controlLODs = newValue;
        if (normalHexes != null && normalHexes.Length > 0)
        {
            if(totalHexCount <= normalHexes.Length)
            {
                Debug.Log("Do the loop!");
                for (int i = 0; i < totalHexCount; i++)
                {
                    Debug.Log($"loop is at index {i}!");
                    if (normalHexes[i] != null)
                    {
                        Debug.Log($"change index {i} to {newValue}");
                        normalHexes[i].DisableOrEnable(newValue);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Example with gridLength 10, gridWidth 10 and diameter 2: ceil(9.134 / 1.732) + 1 = 7 main
    /// columns, ceil(10 / 1.732) = 6 secondary columns and ceil(10.5 / 1.5) = 7 rows. Main rows sit
    /// on even indices, so there are 4 main rows and 3 secondary rows: 4 * 7 + 3 * 6 = 46 cells.
    /// Rows are 1.5 radii apart, matching the 0.75-diameter step in CalculateHexPositions.
    /// </summary>
    public void CalculateRowSizes()
    {
        mainHexColumnCount = Mathf.CeilToInt((gridLength - flatRadius) / flatDiameter) + 1;
        secondaryHexColumnCount = Mathf.CeilToInt(gridLength / flatDiameter);
        hexRowCount = Mathf.CeilToInt((gridWidth + 0.5f * hexRadius / (  2f - 1f)) / ((1.5f *hexRadius) + 0f));
        totalHexCount = Mathf.CeilToInt(hexRowCount / 2f) * mainHexColumnCount + Mathf.FloorToInt(hexRowCount / 2f) * secondaryHexColumnCount;
    }

    [ContextMenu("New Hex Positions")]
    public void NewHexPositions()
    {
        Debug.Log("New Positions count: " + totalHexCount);
        if(positionArray != null)
        {
            int columnIndex = 0;
            int rowIndex = 0;
            bool smallLine = false;

            if (normalHexes == null)
                normalHexes = new LODHex[maxHexCount];


            for (int positionIndex = 0; positionIndex < normalHexes.Length; positionIndex++)
            {
                if (positionIndex >= totalHexCount || normalHexes.Length <= positionIndex)
                    break;

                if (normalHexes[positionIndex] == null) 
                    normalHexes[positionIndex] = new LODHex();

                normalHexes[positionIndex].UpdatePositionals(positionArray[positionIndex], GridPointToWorldPoint(positionArray[positionIndex]), hexRadius, 1 ,-1);
                normalHexes[positionIndex].totalIndex = positionIndex;
                normalHexes[positionIndex].rowIndex = columnIndex;
                normalHexes[positionIndex].columnIndex = rowIndex;

                // Every hex receives the same distanceValues array reference, so later edits to
                // its elements are seen by all hexes.
                normalHexes[positionIndex].distanceBounds = distanceValues;

                normalHexes[positionIndex].InitializeLODGroupList();
                normalHexes[positionIndex].InitialiseCullingGroup();

                columnIndex++;
                // The column counter wraps after mainHexColumnCount on main rows and after
                // secondaryHexColumnCount on offset rows, following the same order as
                // positionArray.
                if((!smallLine && columnIndex >= mainHexColumnCount) || (smallLine && columnIndex >= secondaryHexColumnCount) ) { columnIndex = 0; rowIndex++; smallLine = !smallLine; }
            }
        }
    }

    [ContextMenu("Get Assets To Manage")]
    public void GetAssetsToManage()
    {
        // FindObjectsOfType returns only active LODGroups, and this list must be gathered before
        // AssignAssetsToHexes.
        assetsToManage = FindObjectsOfType<LODGroup>();
    }

    [ContextMenu("Assign Assets To Hexes")]
    public void AssignAssetsToHexes()
    {        
        for (int i = 0; i < Mathf.Min(totalHexCount, normalHexes.Length); i++)
        {
            HexReference(i).InitializeLODGroupList();
        }

        for (int i = 0; i < assetsToManage.Length; i++)
        {
            // Converting the asset position into grid space lets it be compared directly with
            // positionArray.
            Vector3 corPos = WorldPointToGridPoint(assetsToManage[i].transform.position);

            LODHex foundHex = null;
            float bestDistance = float.MaxValue;
            for (int j = 0; j < Mathf.Min(totalHexCount, normalHexes.Length, positionArray.Length); j++)
            {
                // Only x and z count, so height makes no difference. Squared distance keeps the
                // same order without a square root, and the strict < keeps the lowest index on
                // ties. Each asset scans every hex.
                float distance = new Vector2(positionArray[j].x - corPos.x, positionArray[j].z - corPos.z).sqrMagnitude;
                if (normalHexes[j] != null && distance < bestDistance)
                {
                    bestDistance = distance;
                    foundHex = normalHexes[j];
                }
            }

            if(foundHex != null)
                foundHex.AddAssetToManage(ref assetsToManage[i]);
        }

        for (int i = 0; i < totalHexCount; i++)
        {
            ref LODHex tempHex = ref HexReference(i);

            if(tempHex != null)
            {
                tempHex.InitialiseCullingGroup();
            }
        }
    }

    /// <summary>
    /// The two methods are inverses: local coordinates plus originCorner give grid coordinates, and
    /// subtracting it goes back. With originCorner (5,0,0), the transform's origin maps to (5,0,0)
    /// and back.
    /// </summary>
    public Vector3 WorldPointToGridPoint(Vector3 input)
    {
        return transform.InverseTransformPoint(input) + originCorner;
    }

    public Vector3 GridPointToWorldPoint(Vector3 input)
    {
        return transform.TransformPoint(input - originCorner);
    }

    /// <summary>
    /// Returns a ref, so callers can read or replace the array slot itself. Indices past the end
    /// give a ref to nullHex, so callers check the result for null.
    /// </summary>
    public ref LODHex HexReference(int normalHexIndex)
    {
        if (normalHexIndex < normalHexes.Length)
        {
            return ref normalHexes[normalHexIndex];
        }

        return ref nullHex;
    }

    /// <summary>
    /// A null or too-short array is replaced by a new empty one, which drops its previous entries.
    /// A new positionArray triggers a full layout pass, and changingHexGrid repeats that pass on
    /// every Inspector edit.
    /// </summary>
    public void OnValidate()
    {
        if (normalHexes == null || normalHexes.Length < maxHexCount)
        {
            normalHexes = new LODHex[maxHexCount];
        }

        if(positionArray == null || positionArray.Length < maxHexCount)
        {
            positionArray = new Vector3[maxHexCount];

            UpdateCellSize(hexDiameter);
            CalculateRowSizes();
            CalculateHexPositions(hexDiameter);
        }

        if (changingHexGrid)
        {            
            UpdateCellSize(hexDiameter);
            CalculateRowSizes();
            CalculateHexPositions(hexDiameter);
        }
    }

    /// <summary>
    /// Runs the same three-step layout pass on demand.
    /// </summary>
    public void ForceUpdate()
    {
        UpdateCellSize(hexDiameter);
        CalculateRowSizes();
        CalculateHexPositions(hexDiameter);
    }

    private void OnDrawGizmosSelected()
    {        
        // Gizmos.matrix puts the wire spheres, one of hexRadius at each cell centre, into the
        // object's local space.
        if (showRanges && totalHexCount < positionArray.Length)
        {
            Gizmos.matrix = transform.localToWorldMatrix;

            for (int i = 0; i < totalHexCount; i++)
            {
                Gizmos.DrawWireSphere(positionArray[i] + originCorner, hexRadius);
            }
        }
    }

    /// <summary>
    /// Rows lie along local x at 0.25d + row * 0.75d, and columns along z at column * 0.866d, with
    /// odd rows shifted by half a flat diameter. With d = 2, row 0 sits at x 0.5 and row 1 at x 2
    /// with a z shift of 0.866. size sets the spacing and hexDiameter the shift, and callers pass
    /// hexDiameter for both. Filling stops at totalHexCount.
    /// </summary>
    public void CalculateHexPositions(float size)
    {
        if (totalHexCount < positionArray.Length)
        {
            int positionIndex = 0;
            int rowCount = mainHexColumnCount;
            float sizeOffset = 0f;

            for (int row = 0; row < hexRowCount; row++)
            {
                if (row % 2 == 0)
                {
                    sizeOffset = 0;
                    rowCount = mainHexColumnCount;
                }
                else
                {
                    sizeOffset = hexDiameter * HexFlatRadiusFactor / 2f;
                    rowCount = secondaryHexColumnCount;
                }

                if (positionIndex >= totalHexCount) break;

                for (int column = 0; column < rowCount; column++)
                {
                    if (positionIndex >= totalHexCount) break;
                    {
                        positionArray[positionIndex] = new Vector3(size * .25f + row * size * .75f, 0, sizeOffset + column * size * HexFlatRadiusFactor);
                        positionIndex++;
                    }
                }
            }
        }

        
    }
}


public class HexMath
{
    /// <summary>
    /// Adds n, n - 1, ... down to 1 in a loop, so 4 gives 10, and 0 or a negative number gives 0.
    /// </summary>
    public static int TriangleNumber(int number)
    {
        int added = 0;

        while (number > 0)
        {
            added += number;
            number -= 1;
        }

        return added;
    }

    /// <summary>
    /// 1 + 6 * T(n) counts the cells in a hexagon with n rings around a centre cell: 1 gives 7 and
    /// 2 gives 19.
    /// </summary>
    public static int CenteredHexagonalNumber(int number)
    {
        return 1 + TriangleNumber(number) * 6;
    }
}
