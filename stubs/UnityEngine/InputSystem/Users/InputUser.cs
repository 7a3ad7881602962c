// Stand-in for Unity's UnityEngine.InputSystem.Users namespace: the game only imports it (KeybindsManager), so it holds one empty type.
namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
    }
}
