using UnityEngine;

// Shows the panels of a menu by index or by the panel object's name; the initial panel comes up when the menu is enabled.
public class PanelManager : MonoBehaviour
{
    public Panel[] panels;
    public int initialPanel = 0;

    protected virtual void OnEnable()
    {
        if (IsValidIndex(initialPanel))
        {
            LoadPanel(initialPanel, true);
        }
    }

    /*Shows a panel, hiding the others first when replacing them*/
    public virtual void LoadPanel(int panelIndex, bool replaceCurrentPanels)
    {
        if (replaceCurrentPanels)
        {
            HideAllPanels();
        }
        ShowPanel(panelIndex);
    }

    public void LoadPanel(int panelIndex)
    {
        LoadPanel(panelIndex, true);
    }

    public void LoadPanel(string panelName)
    {
        LoadPanel(GetPanelIndex(panelName), true);
    }

    public virtual void ShowPanel(int panelIndex)
    {
        if (IsValidIndex(panelIndex))
        {
            panels[panelIndex].Show();
        }
    }

    public void ShowPanel(string panelName)
    {
        ShowPanel(GetPanelIndex(panelName));
    }

    public virtual void HidePanel(int panelIndex)
    {
        if (IsValidIndex(panelIndex))
        {
            panels[panelIndex].Hide();
        }
    }

    public void HidePanel(string panelName)
    {
        HidePanel(GetPanelIndex(panelName));
    }

    public virtual void HideAllPanels()
    {
        for (int i = 0; i < panels.Length; i++)
        {
            HidePanel(i);
        }
    }

    /*Index of the panel whose object has this name, -1 if none*/
    public int GetPanelIndex(string panelName)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] != null && panels[i].gameObject.name == panelName)
            {
                return i;
            }
        }
        return -1;
    }

    public bool IsPanelActive(int panelIndex)
    {
        return IsValidIndex(panelIndex) && panels[panelIndex].amShowing;
    }

    public bool IsPanelActive(string panelName)
    {
        return IsPanelActive(GetPanelIndex(panelName));
    }

    bool IsValidIndex(int panelIndex)
    {
        return panels != null && panelIndex >= 0 && panelIndex < panels.Length && panels[panelIndex] != null;
    }
}
