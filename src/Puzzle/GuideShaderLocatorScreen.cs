/*
 * Full-screen image effect that passes a guide point's world position to the effect material and
 * draws the camera image through it. Enabling it asks the camera for a depth-and-normals texture
 * that the material can sample.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuideShaderLocatorScreen : MonoBehaviour
{
    public Material myEffect;
    public Camera myCamera;
    public Transform myGuidePoint;

    public void OnEnable()
    {
        if (myCamera != null)
        {
            myCamera.depthTextureMode = DepthTextureMode.DepthNormals;
        }
    }

    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if(myEffect != null)
        {
            if(myGuidePoint != null)
            {
                myEffect.SetVector("_TargetPosition", myGuidePoint.position);
            }

            Graphics.Blit(source, destination, myEffect);
        }
    }
}
