using UnityEngine;
using UnityEngine.EventSystems;

// A list entry made at run time that scrolls its list to itself when it is selected.
public class SelectableDynamicScrollviewElement : MonoBehaviour, ISelectHandler
{
    public ScrollToDynamicElement myScrollToDynamicElement;

    public void OnSelect(BaseEventData eventData)
    {
        if (myScrollToDynamicElement != null)
        {
            myScrollToDynamicElement.ScrollTo(transform as RectTransform);
        }
    }
}
