/*
 * Passes each rendered camera image through the effect material before it is displayed.
 */
using UnityEngine;

public class CameraPostFX : MonoBehaviour {

    public Material effect;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source , destination, effect);
    }

}
