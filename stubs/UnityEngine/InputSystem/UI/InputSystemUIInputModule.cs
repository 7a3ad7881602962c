// Stand-in for Unity's UnityEngine.InputSystem.UI namespace: the game only imports it (NotebookBiographyPanel), so it holds the module type, with no members.
namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}
