/*
 * Holds inspector fields for a 3D texture test and declares no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Texture3DTest : MonoBehaviour
{
	public int size = 128;

	public bool createTexture;
	public Color color;

	private Texture3D t3d;

	public bool use2DTexture;
	public Texture2D t2d;
}
