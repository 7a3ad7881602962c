using UnityEngine;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class SquareLODManager : MonoBehaviour
{
    private const int maximumHexes = 600;
    public static int maxHexCount
    {
        get { return maximumHexes; }
    }
    [SerializeField]
    private float gridWidth = 1f;
    [SerializeField]
    private float gridLength = 1f;
    private LODHex nullHex;
    [SerializeField]
    public LODHex[] normalHexes;

    public LODGroup[] assetsToManage;

    [SerializeField]
    private bool controlLODs;

    public float[] distanceValues;

    [Min(10)]
    public float squareCellDiameter;
    public float gridCellWidth;
    public float gridCellHeight;
    public float gridCellHalfWidth;

    public int mainHexColumnCount;
    public int hexRowCount;
    public int totalHexCount;

    [SerializeField]
    private bool showRanges;

    #region LODToggle
    [ContextMenu("Toggle LOD Control")]
    public void ToggleLODControlValue()
    {
        SetLODControlValue(!controlLODs);
    }

    public void SetLODControlValue()
    {
        SetLODControlValue(controlLODs);
    }

    public void SetLODControlValue(bool newValue)
    {
        Debug.Log("Set control LOD to " + newValue);
        controlLODs = newValue;

        if (normalHexes != null && normalHexes.Length > 0 && totalHexCount <= normalHexes.Length)
        {
            Debug.Log("Do the loop!");
            for (int i = 0; i < totalHexCount; i++)
            {
                Debug.Log(string.Format("loop is at index {0}!",i));
                if (normalHexes[i] != null)
                {
                    Debug.Log(string.Format("change index {0} to {1}",i,newValue));
                    normalHexes[i].DisableOrEnable(newValue);
                }
            }
        }
    }
    #endregion

    #region Sizes
    [ContextMenu("Update Cell Sizes")]
    private void UpdateCellSize()
    {
        UpdateCellSize(squareCellDiameter);
    }

    public void UpdateCellSize(float newValue)
    {
        squareCellDiameter = newValue;

        gridCellWidth = squareCellDiameter;
        gridCellHalfWidth = squareCellDiameter / 2f;
        gridCellHeight = squareCellDiameter;
    }

    [ContextMenu("Calculate Row Sizes")]
    public void CalculateRowSizes()
    {
        mainHexColumnCount = Mathf.CeilToInt(gridLength / squareCellDiameter);
        hexRowCount = Mathf.CeilToInt(gridWidth / squareCellDiameter);
        totalHexCount = mainHexColumnCount * hexRowCount;
    }

    [ContextMenu("New Hex Positions")]
    public void NewHexPositions()
    {
        Debug.Log("New Positions count: " + totalHexCount);
        int currentIndex = 0; //left to right
        int currentRowIndex = 0; //front to back
        Vector3 calculatedPosition = Vector3.zero;
        if (normalHexes == null)
        {
            normalHexes = new LODHex[maxHexCount];
        }

        for (int i = 0; i < normalHexes.Length; i++)
        {
            if (i >= totalHexCount || normalHexes.Length <= i)
            {
                break;
            }

            if (normalHexes[i] == null)
            {
                normalHexes[i] = new LODHex();
            }

            calculatedPosition = new Vector3(squareCellDiameter * currentRowIndex + gridCellHalfWidth, 0, squareCellDiameter * currentIndex + gridCellHalfWidth);
            normalHexes[i].UpdatePositionals(calculatedPosition, calculatedPosition, gridCellHalfWidth, 1f);
            normalHexes[i].totalIndex = i;
            normalHexes[i].rowIndex = currentIndex;
            normalHexes[i].columnIndex = currentRowIndex;
            normalHexes[i].distanceBounds = distanceValues;
            normalHexes[i].InitializeLODGroupList();
            normalHexes[i].InitialiseCullingGroup();
            currentIndex++;
            if (currentIndex >= mainHexColumnCount)
            {
                currentIndex = 0;
                currentRowIndex++;
            }
        }


    }

    #endregion

    #region LODRelated

    [ContextMenu("Get Assets To Manage")]
    public void GetAssetsToManage()
    {
        assetsToManage = FindObjectsOfType<LODGroup>();
    }

    [ContextMenu("Assign Assets To Hexes")]
    public void AssignAssetsToHexes()
    {
        Vector3 referencePosition = Vector3.zero;
        int rowIndex = 0;
        int columnIndex = 0;
        for (int a = 0; a < Mathf.Min(totalHexCount, normalHexes.Length); a++)
        {
            HexReference(a).InitializeLODGroupList();
        }

        for (int i = 0; i < assetsToManage.Length; i++)
        {
            referencePosition = assetsToManage[i].transform.position;
            rowIndex = Mathf.FloorToInt(referencePosition.x / gridCellWidth);
            columnIndex = Mathf.FloorToInt(referencePosition.z / gridCellHeight);
            LODHex referenceHex = HexReference(rowIndex,columnIndex);
            if (referenceHex != null)
            {
                referenceHex.AddAssetToManage(ref assetsToManage[i]);
            }
        }

        for (int i = 0; i < totalHexCount; i++)
        {
            ref LODHex referenceHex = ref HexReference(i);
            if (referenceHex != null)
            {
                referenceHex.InitialiseCullingGroup();
            }
        }
    }

    #endregion

    #region IndexRelated

    public ref LODHex HexReference(int normalHexIndex)
    {
        if (normalHexIndex >= 0 && normalHexIndex < normalHexes.Length)
        {
            return ref normalHexes[normalHexIndex];
        }
        return ref nullHex;
    }

    public ref LODHex HexReference(int rowIndex, int columnIndex)
    {
        int referenceIndex = 0;

        referenceIndex = rowIndex * mainHexColumnCount + columnIndex;

        return ref HexReference(referenceIndex);
    }

    #endregion

    public void OnValidate()
    {
        if (normalHexes == null || normalHexes.Length < maxHexCount)
        {
            normalHexes = new LODHex[maxHexCount];
        }
      
        UpdateCellSize();

    
        CalculateRowSizes();
    }

    private void OnDrawGizmosSelected()
    {
        if (showRanges && totalHexCount < normalHexes.Length)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            for (int i = 0; i < totalHexCount; i++)
            {
                Gizmos.DrawWireSphere(normalHexes[i].gridCenter, gridCellHalfWidth);
            }
        }
    }
}
