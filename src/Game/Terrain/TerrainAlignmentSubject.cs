/*
 * Subscribes to the manager's registration event while enabled. When asked, it registers itself in
 * the Windows or macOS editor; on any other platform it destroys this component, leaving its
 * GameObject in place.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TerrainAlignmentSubject : MonoBehaviour
{
	private bool initialised;

	public void OnEnable()
	{
        TerrainAlignmentManager.callForRegistration += TerrainAlignmentManager_callForRegistration;
	}

	public void OnDisable()
	{
		TerrainAlignmentManager.callForRegistration -= TerrainAlignmentManager_callForRegistration;
	}

	private void TerrainAlignmentManager_callForRegistration(TerrainAlignmentManager TAM)
	{
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			TAM.RegisterSubject(this);
		}
		else
		{
			Destroy(this);
		}
	}
}
