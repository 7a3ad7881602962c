using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class OcclusionManager : MonoBehaviour
{
    public static OcclusionManager instance;

    public List<int> lodDistances;

    public List<OcclusionHex> occlusionHexs;

    public OcclusionObject[] occlusionObjects;

    public bool loadHexes;
    public GameObject hexPrefab;
    public int hexSize;
    public int width;
    public int length;
    private bool recreateGrid;

    public GameObject currGrid;

    private int lastHexSize;
    private int lastWidth;
    private int lastLength;
    // Start is called before the first frame update
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        recreateGrid = false;
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void UpdateCameraPosition(Vector3 cameraPosition)
    {
    }
}
