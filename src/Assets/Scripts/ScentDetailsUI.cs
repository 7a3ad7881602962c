using UnityEngine;
using UnityEngine.UI;

// The notebook's scent details page: the scent's icon and name, its three wisps and its note labels (KnownScentsIconDisplay fills them).
public class ScentDetailsUI : MonoBehaviour
{
    public Image scentIcon;
    public Text scentLabel;

    public Image lowWisp;
    public Image midWisp;
    public Image highWisp;

    public Text scentNote1;
    public Text scentNote2;
    public Text scentNote3;
}
