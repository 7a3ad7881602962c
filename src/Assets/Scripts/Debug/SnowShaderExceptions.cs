/*
 * Overrides snow shader values for one renderer through a MaterialPropertyBlock. heightModifier
 * and angleModifier go into _CustomSnowValues x and y, and heightModifier also goes into
 * _SnowDisplacementModifier. Values are applied on Start, on inspector edits, and from the Default
 * menu item, which resets height to 1 but leaves angle unchanged.
 */
using UnityEngine;

public class SnowShaderExceptions : MonoBehaviour
{
    
    [Range(0.0f, 2f)] public float heightModifier = 1f;
    [Range(-2f,2f)] public float angleModifier;

    private const string f_snowHeight = "_SnowDisplacementModifier";
    private const string v_snowVariables = "_CustomSnowValues";
    [HideInInspector] public Renderer myRenderer;

    public MaterialPropertyBlock myBlock;

    [ContextMenu("Default")]
    void Default()
    {
        myRenderer = GetComponent<Renderer>();
        heightModifier = 1f;
        myBlock = new MaterialPropertyBlock();
        SetValues();
    }
    public void OnValidate()
    {
        if(myRenderer == null)
        {
            myRenderer = GetComponent<Renderer>();

        }
        if(myBlock == null)
        {
            myBlock = new MaterialPropertyBlock();
        }

        SetValues();
    }

    private void Start() {
        OnValidate();
    }

    private void SetValues()
    {
        // Nothing is sent if this object has no Renderer.
        if(myRenderer != null && myBlock != null)
        {
            myBlock.SetVector(v_snowVariables, new Vector4(heightModifier, angleModifier, 0, 0));
            myBlock.SetFloat(f_snowHeight, heightModifier);
            myRenderer.SetPropertyBlock(myBlock);
        }
    }
}
