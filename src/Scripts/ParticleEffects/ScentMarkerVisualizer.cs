/*
 * Shows or hides a scent particle system depending on whether the current player is actively
 * smelling and this object is inside the player's smell range. Player-change events supply the
 * player's Smell component, and smell-range broadcasts trigger a fresh visibility test. It also
 * binds the particle shape to the parent's renderer so particles come off that mesh.
 */
using UnityEngine;

public class ScentMarkerVisualizer : MonoBehaviour
{
    public Renderer myRenderer;
    
    public ParticleSystem myParticleSystem;


     private PlayerMovement_Base myPlayerMovement;
     private Smell playerSmell;

     private float currentFadeAmount;
     public float fadeTime;

     /// <summary>
     /// Runs in the editor when values change, filling an empty renderer from the parent.
     /// </summary>
     public void OnValidate()
     {
          if(myRenderer == null && transform.parent != null)
          {
               myRenderer = transform.parent.GetComponent<Renderer>();
          }
     }

     public void ValidateMaterial()
     {
          if(myRenderer == null && transform.parent != null)
          {
               myRenderer = transform.parent.GetComponent<Renderer>();
          }

          if(myRenderer != null && myParticleSystem != null)
          {
               var pSystemShape = myParticleSystem.shape;
               // The shape module writes straight through to the particle system. A renderer that
               // is not a MeshRenderer is assigned as null.
               pSystemShape.meshRenderer = myRenderer as MeshRenderer;
          }
     }

     
     private void OnEnable()
     {
          Smell.setPlayerSmellRange += SetPlayerSmellRange;
          PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;

          if(PlayerManager.instance_Initialised && PlayerManager.instance.validPlayer)
          {
               // The player may already have been set before this subscription, so the current
               // player is pulled in directly rather than waiting for the event.
               PlayerManager_playerCharacterSet(PlayerManager.instance.playerCharacter, PlayerManager.instance.playerMovement);
          }

          ValidateMaterial();
          // Every enable starts hidden, and showing waits for the next range broadcast.
          StartHiding();
     }

     private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
     {
          myPlayerMovement = playerMovement;

          if(myPlayerMovement != null)
          {
               playerSmell = myPlayerMovement.GetComponent<Smell>();
          }
     }

     private void OnDisable()
     {
          Smell.setPlayerSmellRange -= SetPlayerSmellRange;
          PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
     }

     /// <summary>
     /// newRange is not read; visibility is decided from the player's Smell state at the moment of
     /// the broadcast. If no player Smell has been found, nothing changes.
     /// </summary>
     private void SetPlayerSmellRange(float newRange)
     {
          if(playerSmell != null)
          {
               if(playerSmell.activeSmelling && playerSmell.isTransformWithinSmellRange(transform))
               {
                    StartShowing();
               }
               else
               {
                    StartHiding();
               }
          }
     }

     [ContextMenu("Force Showing")]
     public void StartShowing()
     {
          if(myParticleSystem != null)
          {
               myParticleSystem.Play();
          }
     }

     [ContextMenu("Force Hiding")]
     public void StartHiding()
     {
          if(myParticleSystem != null)
          {
               // Passing true also stops child particle systems.
               myParticleSystem.Stop(true);
          }
     }
}
