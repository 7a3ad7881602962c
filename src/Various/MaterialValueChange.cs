/*
 * Pushes one named float, int or colour value into a material, in edit mode and play mode alike.
 * The material defaults to the renderer's shared material, so changes reach every object that uses
 * it. Values are applied once through updateOnce, every frame through updateConstantly, or read
 * back from the material through the context menu.
 */
using UnityEngine;

[ExecuteAlways]
public class MaterialValueChange : MonoBehaviour
{
    public enum ValueType
    {
        Float,
        Int,
        Color
    }

    public Renderer myRenderer;
    public Material myMaterial;
    public string valueName;

    public ValueType myValueType = ValueType.Float;

    public float floatValue;
    public int intValue;
    public Color colorValue;

    public bool updateConstantly;
    public bool updateOnce;

    /// <summary>
    /// Also offered as a context menu command to fetch the material from the renderer again.
    /// </summary>
    [ContextMenu("GetMaterial")]
    public void OnEnable()
    {
        if (myRenderer != null)
        {
            myMaterial = myRenderer.sharedMaterial;
        }
    }

    [ContextMenu("Get Value From Material")]
    public void GetValueFromMaterial()
    {
        if(myMaterial != null && myMaterial.HasProperty(valueName))
        {
            switch (myValueType)
            {
                case ValueType.Float:
                    floatValue = myMaterial.GetFloat(valueName);
                    break;
                case ValueType.Int:
                    intValue = myMaterial.GetInt(valueName);
                    break;
                case ValueType.Color:
                    colorValue = myMaterial.GetColor(valueName);
                    break;
            }
        }
    }

    public void Update()
    {
        // updateOnce takes precedence over updateConstantly and clears itself after a single
        // write.
        if (updateOnce)
        {
            updateOnce = false;
            UpdateValue(myValueType);
        }
        else if (updateConstantly)
        {
            UpdateValue(myValueType);
        }
    }

    public void UpdateValue(ValueType newValueType)
    {
        if(myMaterial != null && myMaterial.HasProperty(valueName))
        {
            switch (newValueType)
            {
                case ValueType.Float:
                    myMaterial.SetFloat(valueName, floatValue);
                    break;
                case ValueType.Int:
                    myMaterial.SetInt(valueName, intValue);
                    break;
                case ValueType.Color:
                    myMaterial.SetColor(valueName, colorValue);
                    break;
            }
        }
        else
        {
            // A missing material or property turns off constant updating, so it has to be switched
            // back on after the material or name is corrected.
            updateConstantly = false;
        }
    }
}
