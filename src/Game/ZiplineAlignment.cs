/*
 * Component that removes itself from its GameObject when Start runs, including in the editor.
 */
using UnityEngine;
using SomaExtensions.ExtensionMethods;

[ExecuteInEditMode]
public class ZiplineAlignment : MonoBehaviour
{
	void Start()
	{
		Destroy(this);
	}
}
