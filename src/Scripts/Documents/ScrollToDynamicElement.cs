using UnityEngine;
using UnityEngine.UI;

// Keeps the selected entry of a scroll view in sight: moves the content up or down just enough to show it.
public class ScrollToDynamicElement : MonoBehaviour
{
    public ScrollRect myScrollRect;

    public void ScrollTo(RectTransform element)
    {
        if (myScrollRect == null || element == null)
        {
            return;
        }

        RectTransform content = myScrollRect.content;
        RectTransform viewport = myScrollRect.transform as RectTransform;

        // Distance of the element's top below the content's top, and the part of the content in view.
        float elementTop = -content.InverseTransformPoint(element.position).y;
        float elementBottom = elementTop + element.rect.height;
        float viewHeight = viewport.rect.height;

        Vector2 position = content.anchoredPosition;
        if (elementTop < position.y)
        {
            position.y = elementTop;
        }
        else if (elementBottom > position.y + viewHeight)
        {
            position.y = elementBottom - viewHeight;
        }
        content.anchoredPosition = position;
    }
}
