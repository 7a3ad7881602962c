/*
 * Writes a guide point's world position into two vector properties of a renderer's shared material
 * every LateUpdate, in edit mode too. Validity is checked only in Start or when UpdateValidity is
 * called, so swapping the material afterwards needs UpdateValidity.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuideShaderLocator : MonoBehaviour
{
    public Renderer myRenderer;
    public Transform myGuidePoint;
    public bool updating = false;
    private bool valid = false;
    private string tp = "_TargetPosition";
    private string ptp = "_PublicTargetPosition";

    public void Start()
    {
        if (myRenderer == null)
        {
            myRenderer = GetComponent<Renderer>();
        }

        UpdateValidity();
    }

    public void UpdateValidity()
    {
        if (myRenderer != null && myRenderer.sharedMaterial != null)
        {
            valid = myRenderer.sharedMaterial.HasProperty(tp) && myRenderer.sharedMaterial.HasProperty(ptp);
        }
        else
        {
            valid = false;
        }
    }

    public void LateUpdate()
    {
        if(valid && myGuidePoint != null)
        {
            // The shared material is changed, so every renderer using it sees the same position.
            myRenderer.sharedMaterial.SetVector(tp, myGuidePoint.position);
            myRenderer.sharedMaterial.SetVector(ptp, myGuidePoint.position);
        }
    }
}
