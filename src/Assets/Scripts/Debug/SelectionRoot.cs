using UnityEngine;

/// <summary>
/// Clicking any child in the Scene view selects this object instead.
/// </summary>
[SelectionBaseAttribute]
public class SelectionRoot : MonoBehaviour
{
    [ShowOnly]public string Mark = "as the default thing to select"; // Basically just a placeholder to explain why anything WOULD have a selection root
}
