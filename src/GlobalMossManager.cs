/*
 * Pushes two moss textures and four tuning values into global shader properties, so every shader
 * that reads these names shares one setting. The values are sent at Start and again by OnValidate
 * whenever a field changes in the Inspector.
 */
using UnityEngine;

public class GlobalMossManager : MonoBehaviour
{
    [Header("Moss Variables")]
    public Texture2D globalMossTexture;
    public Texture2D globalMossBump;
	
	[Range(0f, 1f)]
	public float mossCoverage;
	public float mossHeight;
    [Range(0f, 1f)]
    public float mossTransition;
	
	[Min(0.01f)]
	public float textureScale;

    private const string v_Moss = "globalMossVariables";
    private Vector4 mossVariables;
    private const string t_Moss = "globalMossTexture";
	private const string t_MossBump = "globalMossBump";

	// Start is called before the first frame update
	public void Start()
    {
		mossVariables = new Vector4();
        OnValidate();
    }

    public void OnValidate()
    {
        SetGlobalMossVariables();
    }

    public void SetGlobalMossVariables()
    {
        Shader.SetGlobalTexture(t_Moss, globalMossTexture);
        Shader.SetGlobalTexture(t_MossBump, globalMossBump);

        // Coverage is inverted before packing: a coverage of 0.3 is sent as x = 0.7. The other
        // components carry height (y), transition (z) and texture scale (w).
        mossVariables.x = 1 - mossCoverage;
        mossVariables.y = mossHeight;
        mossVariables.z = mossTransition;
        mossVariables.w = textureScale;
        Shader.SetGlobalVector(v_Moss, mossVariables);
    }
}
