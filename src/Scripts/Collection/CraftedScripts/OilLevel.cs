using UnityEngine;

// The oil surface of a reservoir: rises from its empty height to its full height as the reservoir fills.
public class OilLevel : MonoBehaviour
{
    public float emptyHeight = 0f;
    public float fullHeight = 1f;

    // value: how full the reservoir is, 0 to 1
    public void SetValue(float value)
    {
        Vector3 position = transform.localPosition;
        position.y = Mathf.Lerp(emptyHeight, fullHeight, value);
        transform.localPosition = position;
    }
}
