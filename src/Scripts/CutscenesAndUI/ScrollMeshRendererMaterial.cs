/*
 * Scrolls a mesh renderer's main texture at a constant speed, and its detail albedo map too when
 * the material has one. Start records each texture's starting offset. Update then adds a wrapped,
 * time-based shift to that offset every frame, so scrolling begins from whatever offset the
 * material already had.
 */
using UnityEngine;

public class ScrollMeshRendererMaterial : MonoBehaviour
{
     public MeshRenderer myMeshRenderer;
     public Vector2 mainTexSpeed;
     public Vector2 detailTexSpeed;

     private Vector2 mainTexInitialOffset;
     private Vector2 detailTexInitialOffset;

     private void Start()
     {
          if(myMeshRenderer != null)
          {
               // Reading material gives this renderer its own material instance, so the offsets
               // set here do not change other renderers that share the asset.
               mainTexInitialOffset = myMeshRenderer.material.mainTextureOffset;
               
               if(myMeshRenderer.material.HasProperty("_DetailAlbedoMap"))
               {
                    detailTexInitialOffset = myMeshRenderer.material.GetTextureOffset("_DetailAlbedoMap");
               }
          }
     }

     // Update is called once per frame
     void Update()
     {
          if(myMeshRenderer != null)
          {
               Vector2 calculatedOffset = Vector2.zero;
               // Time.time times speed is taken modulo 1 before the start offset is added: at 12.5
               // s with speed 0.1, the product 1.25 becomes 0.25. A negative speed leaves a
               // remainder between -1 and 0.
               calculatedOffset.x = Time.time * mainTexSpeed.x % 1.0f + mainTexInitialOffset.x;
               calculatedOffset.y = Time.time * mainTexSpeed.y % 1.0f + mainTexInitialOffset.y;

               myMeshRenderer.material.mainTextureOffset = calculatedOffset;

               if(myMeshRenderer.material.HasProperty("_DetailAlbedoMap"))
               {
                    calculatedOffset.x = Time.time * detailTexSpeed.x % 1.0f + detailTexInitialOffset.x;
                    calculatedOffset.y = Time.time * detailTexSpeed.y % 1.0f + detailTexInitialOffset.y;
                    
                    myMeshRenderer.material.SetTextureOffset("_DetailAlbedoMap", calculatedOffset);
               }
          }
     }
}
