/*
 * At start, passes the coat renderer to the rank manager's gear update for the chosen character,
 * plus the satchel renderer for Liam; other character values do nothing.
 */
using UnityEngine;

public class PlayerCoatAndSatchelMaterialAssigner : MonoBehaviour
{
   public PlayerManager.Character playerCharacter;
   public SkinnedMeshRenderer coatRenderer;
   public SkinnedMeshRenderer satchelRenderer;

   private void Start()
   {
      switch (playerCharacter)
      {
         case PlayerManager.Character.Sophia:
            
            Singleton<RankManager>.instance.UpdateSophiaGear(coatRenderer);
            break;
         
         case PlayerManager.Character.Liam:
            
            Singleton<RankManager>.instance.UpdateLiamGear(coatRenderer, satchelRenderer);
            break;
      }
   }
}
