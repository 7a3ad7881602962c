using UnityEngine;

// Marks a field that the inspector shows but does not let anyone edit.
public class ShowOnlyAttribute : PropertyAttribute
{
}
