/*
 * Pushes the inspector's snow, glitter and noise settings into global shader properties, so every
 * material reading those names sees the same values. Textures and tints go in directly. The scalar
 * settings are packed four at a time into three Vector4 globals. Everything is re-sent in Start
 * and again by OnValidate on each inspector edit, so changes show in the editor without entering
 * play mode.
 */
using UnityEngine;

public class GlobalSnowManager : MonoBehaviour
{
    public Texture2D globalSnowTexture;
    public Texture2D globalSnowBump;
    [Header("Snow Variables")]
    public Color globalSnowTint = Color.white;
    [Range(0.0f,1.0f)]public float snowAngle;
    public float snowHeight;
    [Range(0.0f,1.0f)]public float snowTransition;
    [Min(0.01f)]public float textureScale;

    public Texture2D globalGlitterNoiseColor;
    public Texture2D globalGlitterNoiseBump;
    [Header("Glitter Variables")]
    public Color globalGlitterTint = Color.white;
    [Range(0f,5.0f)]public float glitterAmount;
    [Range(0f,1.0f)]public float glitterLightWrap;
    [Range(0.1f,10.0f)]public float glitterLightPower;
    [Range(0f,1.0f)]public float minGlitter;
    [Range(0f,1.0f)]public float maxGlitter;




    [Range(0f,1.0f)]public float minNoise;
    [Range(0f,1.0f)]public float maxNoise;
    [Min(0.01f)]public float noiseScale;
    
    /// <summary>
    /// Names of the three packed global vectors; shaders must unpack the same x/y/z/w layout
    /// written below.
    /// </summary>
    private const string v_Snow = "globalSnowVariables";
    private Vector4 snowVariables;
    private const string v_Glitter = "globalGlitterVariables";
    private Vector4 glitterVariables;
    private const string v_Noise = "globalNoiseVariables";
    private Vector4 noiseVariables;
    private const string t_Snow = "globalSnowTexture";
    private const string t_snowBump = "globalSnowBump";
    private const string t_glitterNoiseColor = "globalGlitterNoiseTexture";
    private const string t_glitterBump = "globalGlitterBumpTexture";
    private const string c_glitterTint = "globalGlitterTint";
    private const string c_snowTint = "globalSnowTint";


    public void Start()
    {
        // The vectors are rebuilt and then filled by OnValidate, so Start and inspector edits
        // share one upload path.
        snowVariables = new Vector4();
        glitterVariables = new Vector4();
        noiseVariables = new Vector4();

        OnValidate();
    }

    public void OnValidate()
    {
        SetGlobalSnowVariables();

        SetGlobalGlitterVariables();

        SetGlobalNoiseVariables();
    }

    public void SetGlobalSnowVariables()
    {
        Shader.SetGlobalTexture(t_Snow, globalSnowTexture);
        Shader.SetGlobalTexture(t_snowBump, globalSnowBump);
        Shader.SetGlobalColor(c_snowTint, globalSnowTint);
        // Snow layout: x = angle (0–1), y = height, z = transition (0–1), w = texture scale (at
        // least 0.01).
        snowVariables.x = snowAngle;
        snowVariables.y = snowHeight;
        snowVariables.z = snowTransition;
        snowVariables.w = textureScale;
        Shader.SetGlobalVector(v_Snow, snowVariables);
        
    }

    public void SetGlobalGlitterVariables()
    {
        
        // Glitter layout: x = light wrap, y = light power, z = min glitter, w = max glitter;
        // glitterAmount is not sent here.
        glitterVariables.x = glitterLightWrap;
        glitterVariables.y = glitterLightPower;
        glitterVariables.z = minGlitter;
        glitterVariables.w = maxGlitter;
        
        Shader.SetGlobalVector(v_Glitter, glitterVariables);
        Shader.SetGlobalTexture(t_glitterNoiseColor, globalGlitterNoiseColor);
        Shader.SetGlobalTexture(t_glitterBump, globalGlitterNoiseBump);
        Shader.SetGlobalColor(c_glitterTint, globalGlitterTint);
    }

    public void SetGlobalNoiseVariables()
    {
        noiseVariables.x = minNoise;
        noiseVariables.y = maxNoise;
        noiseVariables.z = noiseScale;
        // glitterAmount travels in the noise vector's w slot, after min noise, max noise and noise
        // scale.
        noiseVariables.w = glitterAmount;
        Shader.SetGlobalVector(v_Noise, noiseVariables);
    }
}
