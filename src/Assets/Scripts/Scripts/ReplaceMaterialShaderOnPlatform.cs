/*
 * Swaps one shader for another on chosen renderers when the game runs on any of the listed
 * platforms. Start checks the current platform once. The same swap can also be run from the
 * component's context menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplaceMaterialShaderOnPlatform : MonoBehaviour {


    public List<RuntimePlatform> myPlatforms;
    public List<Renderer> targetRenderers;
    public Shader targetShader;
    public Shader replacementShader;

    Material[] materialList;

    // Use this for initialization
    void Start () {
	    // myPlatforms must be assigned. The platform is checked only here, once.
	    if(myPlatforms.Contains(Application.platform))
        {
            ReplaceShader();
        }
	}

    [ContextMenu("Replace Shader")]
    void ReplaceShader()
    {
        if(targetRenderers != null && targetShader != null && replacementShader != null)
        {
            foreach (Renderer r in targetRenderers)
            {
                if (r != null)
                {
                    // Reading materials gives this renderer its own material instances, so the
                    // shared material assets stay unchanged.
                    materialList = r.materials;
                    if (materialList != null)
                    {
                        for (int i = 0; i < materialList.Length; i++)
                        {
                            // Only materials whose shader is exactly targetShader are changed; all
                            // others keep their shaders.
                            if (materialList[i] != null && materialList[i].shader == targetShader)
                            {
                                materialList[i].shader = replacementShader;
                            }
                        }
                        // The edited array is assigned back to the renderer. The field is then
                        // cleared, so it holds no materials between renderers.
                        r.materials = materialList;
                        materialList = null;

                    }
                }
            }
        }
    }
}
