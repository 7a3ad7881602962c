using UnityEngine;
using UnityEngine.UI;

// One known scent in the notebook's scents grid; clicking it opens the scent's details.
public class ScentEntryUI : MonoBehaviour
{
    public Text title;
    public Image buttonImage;

    public ScentManager.ScentObjectData scentData;
    public KnownScentsIconDisplay myManager;

    public Selectable mySelectable;
    public SelectableDynamicScrollviewElement mySDSE;

    public void ShowScent()
    {
        if (myManager != null && scentData != null)
        {
            myManager.ShowScent(title.text, buttonImage.sprite, scentData);
        }
    }
}
