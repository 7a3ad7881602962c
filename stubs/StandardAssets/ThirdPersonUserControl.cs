// Stand-in for Unity Standard Assets' ThirdPersonUserControl (UnityStandardAssets.Characters.ThirdPerson): keeps the crouch override the game sets.
namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonUserControl : UnityEngine.MonoBehaviour
    {
        public bool crouchOverride;
    }
}
