using UnityEngine;

// One page of a menu: shown or hidden as a whole, telling its listeners when that changes.
public class Panel : MonoBehaviour
{
    public delegate void PanelShowingStateChanged(bool showing);
    public event PanelShowingStateChanged panelShowingStateChanged;

    private bool showing;

    public bool amShowing
    {
        get { return showing; }
    }

    private void Awake()
    {
        showing = gameObject.activeSelf;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        showing = true;

        if (panelShowingStateChanged != null)
        {
            panelShowingStateChanged(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        showing = false;

        if (panelShowingStateChanged != null)
        {
            panelShowingStateChanged(false);
        }
    }
}
