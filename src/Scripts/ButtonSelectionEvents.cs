/*
 * Passes the EventSystem's select, deselect, pointer-enter and pointer-exit callbacks on this
 * object on to events set in the inspector; the pointer events pass their event data along, and
 * the selection events pass nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonSelectionEvents : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEvent onSelect;
    public UnityEvent onDeselect;
    public BaseEventDataEvent onPointerEnter;
    public BaseEventDataEvent onPointerExit;

    /// <summary>
    /// Serializable subclass so that a UnityEvent taking BaseEventData can be shown and wired in
    /// the inspector.
    /// </summary>
    [System.Serializable]
    public class BaseEventDataEvent : UnityEvent<BaseEventData> { }

    public void OnSelect(BaseEventData eventData)
    {
        onSelect.Invoke();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        onDeselect.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerExit.Invoke(eventData);
    }
}
