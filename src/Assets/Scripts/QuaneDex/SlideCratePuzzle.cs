/*
 * Builds and indexes a rectangular grid of SlideCratePuzzleNode objects under a separate parent
 * GameObject, with each node linked to its neighbours. GenerateGrid calls DestroyGrid to make sure
 * the parent exists beside this object, then creates one child per cell named SlideCrateNode_x_y
 * and wires the north, south, east and west links in a second pass. The component runs in edit
 * mode, and OnEnable calls RefreshNodeList to rebuild the array from the child names, because
 * Unity does not serialize multidimensional arrays. GetNodeIndex and GetNodeAtIndex convert
 * between nodes and grid coordinates.
 */
using UnityEngine;
 
/// <summary>
/// Creates a grid of slide crate puzzle nodes, linked to their neighbours
/// </summary>
[ExecuteInEditMode()]
public class SlideCratePuzzle : MonoBehaviour {
    public bool logDebug;
    public Vector2 gridSize;
    [SerializeField]
    [ShowOnly]
    private Vector2 currentGridSize;

    [SerializeField]
    private Vector2 nodeSpacing = new Vector2(2f, 2f);
    [SerializeField]
    private GameObject gridParent; // The GameObject you will construct the grid off of

    /// <summary>
    /// Indexed [x, y]: the first index runs along the parent's local X axis and the second along
    /// local Z.
    /// </summary>
    public SlideCratePuzzleNode[,] slideCratePuzzleNodes;

    void Start() {
        if (gridParent == null) {
            Debug.LogError("gridParent null in Start()");
        }
    }

    void OnEnable() {
        RefreshNodeList();
    }

    public void RefreshNodeList() {
        if (gridParent != null) {
            slideCratePuzzleNodes = new SlideCratePuzzleNode[(int)currentGridSize.x, (int)currentGridSize.y];

            for (int i = 0; i < gridParent.transform.childCount; i++) {
                SlideCratePuzzleNode node = gridParent.transform.GetChild(i).GetComponent(typeof(SlideCratePuzzleNode)) as SlideCratePuzzleNode;
                // Assumes each child has a SlideCratePuzzleNode and a name of the form prefix_x_y
                // with indices inside currentGridSize. For example, SlideCrateNode_2_1 goes into
                // slot [2,1].
                string[] nameParts = node.name.Split('_');
                slideCratePuzzleNodes[int.Parse(nameParts[1]), int.Parse(nameParts[2])] = node;
            }
        }
    }

    /// <summary>
    /// Creates the grid parent if there is none, places it next to this object and clears the node array
    /// </summary>
    public void DestroyGrid() {
        if (gridParent == null) { // Then we don't have a GameObject built off of this class
            gridParent = new GameObject(string.Format("SlideCratePuzzleParent_{0}", GetInstanceID()));
        }
        gridParent.transform.position = transform.position;
        gridParent.transform.rotation = transform.rotation;
        gridParent.transform.parent = transform.parent;
        // The parent gets this object's position, rotation and parent and sits right after it
        // among its siblings, so the grid's local origin is the puzzle's.
        gridParent.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
        EmptyParent();
    }

    public void GenerateGrid() {
        DestroyGrid();
        currentGridSize = gridSize;
        // A zero or negative dimension creates nothing and leaves the node array null, as
        // DestroyGrid set it.
        if (currentGridSize.x > 0 && currentGridSize.y > 0) {
            slideCratePuzzleNodes = new SlideCratePuzzleNode[(int)currentGridSize.x, (int)currentGridSize.y];
            for (int i = 0; i < currentGridSize.x; i++) {
                for (int j = 0; j < currentGridSize.y; j++) {
                    GameObject newNode = new GameObject(string.Format("SlideCrateNode_{0}_{1}", i, j));
                    newNode.transform.parent = gridParent.transform;
                    // Worked example: with spacing (2, 2), node [2,1] sits at local (4, 0, 2).
                    newNode.transform.localPosition = new Vector3(nodeSpacing.x * i, 0f, nodeSpacing.y * j);
                    newNode.transform.localRotation = Quaternion.identity;
                    newNode.transform.localScale = Vector3.one;
                    slideCratePuzzleNodes[i,j] = newNode.AddComponent<SlideCratePuzzleNode>(); 
                }
            }

            // Every node must exist before neighbours can be referenced. North is +y (+Z) and east
            // is +x (+X); directions off the grid stay null, so node [0,0] has no south or west
            // link.
            for (int i = 0; i < currentGridSize.x; i++) {
                for (int j = 0; j < currentGridSize.y; j++) {

                    if (j + 1 < currentGridSize.y) {
                        slideCratePuzzleNodes[i,j].northNode = slideCratePuzzleNodes[i,j + 1];
                    }
                    if (j - 1 >= 0) {
                        slideCratePuzzleNodes[i,j].southNode = slideCratePuzzleNodes[i,j - 1];
                    }
                    if (i + 1 < currentGridSize.x) {
                        slideCratePuzzleNodes[i,j].eastNode = slideCratePuzzleNodes[i + 1,j];
                    }
                    if (i - 1 >= 0) {
                        slideCratePuzzleNodes[i,j].westNode = slideCratePuzzleNodes[i - 1,j];
                    }
                }
            }
        } else {
            Debug.LogError(string.Format("Grid Size Invalid, dimensions must be greater than zero.\nCurrent Grid Size ({0}, {1})", currentGridSize.x, currentGridSize.y));
        }

    }


    protected void EmptyParent() {
        for (int i = gridParent.transform.childCount - 1; i >= 0; i--) {
        }
        slideCratePuzzleNodes = null;
    }

    /// <summary>
    /// Linear search by reference; returns (-1, -1) when the node is not in the array, and callers
    /// treat x &lt; 0 as invalid.
    /// </summary>
    public Vector2 GetNodeIndex(SlideCratePuzzleNode node) {
        for (int i = 0; i < currentGridSize.x; i++) {
            for (int j = 0; j < currentGridSize.y; j++) {
                if (slideCratePuzzleNodes[i, j] == node) {
                    if (logDebug) {
                        Debug.Log(string.Format("Puzzle was asked for a node at position {0}, {1}", i, j), node);
                    }
                    return new Vector2(i, j);
                }
            }
        }
        if (logDebug) {
            Debug.Log(string.Format("Puzzle was asked for a node that was not in the array"), node);
        }
        return new Vector2(-1f, -1f);
    }

    /// <summary>
    /// Returns null instead of throwing for coordinates outside currentGridSize, e.g. (3, 0) on a 3
    /// by 2 grid.
    /// </summary>
    public SlideCratePuzzleNode GetNodeAtIndex(int x, int y) {
        if (0 <= x && x < currentGridSize.x && 0 <= y && y < currentGridSize.y) {
            return slideCratePuzzleNodes[x, y];
        } else {
            return null;
        }
    }
}
