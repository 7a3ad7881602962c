/*
 * Small Vector3 helpers: With copies a vector and replaces only the components given, the Flatten
 * methods zero one axis, and the FlatSquareDistance methods measure squared distance on one plane,
 * ignoring the third axis.
 */
using UnityEngine;

//Added methods for Vector3 that are not normally included in Vector3.
public static class Vector3Extensions
{
    public static Vector3 With(this Vector3 v3, float? x = null, float? y = null, float? z = null)
    {
        // Each null argument keeps the original component, so (1,2,3).With(y: 0) gives (1,0,3).
        return new Vector3(x ?? v3.x, y ?? v3.y, z ?? v3.z);
    }

    public static Vector3 XZFlatten(this Vector3 v3)
    {
        return new Vector3(v3.x, 0, v3.z);
    }

    public static Vector3 YZFlatten(this Vector3 v3)
    {
        return new Vector3(0, v3.y, v3.z);
    }

    public static Vector3 XYFlatten(this Vector3 v3)
    {
        return new Vector3(v3.x, v3.y, 0);
    }

    public static float XZFlatSquareDistance(this Vector3 v3, Vector3 other)
    {
        // Squared, with no square root: for (0,5,0) and (3,9,4) this gives 9 + 16 = 25, so compare
        // it against a squared range.
        return (v3.x - other.x) * (v3.x - other.x) + (v3.z - other.z) * (v3.z - other.z);
    }

    public static float YZFlatSquareDistance(this Vector3 v3, Vector3 other)
    {
        return (v3.y - other.y) * (v3.y - other.y) + (v3.z - other.z) * (v3.z - other.z);
    }

    public static float XYFlatSquareDistance(this Vector3 v3, Vector3 other)
    {
        return (v3.x - other.x) * (v3.x - other.x) + (v3.y - other.y) * (v3.y - other.y);
    }
}
