using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Keeps a trail of visited panels in load order. The last entry is the current panel, and the
/// animator is given the trail length.
/// </summary>
public class BreadcrumbPanelManager : PanelManager
{
    // Store active breadcrumb panels
    public bool debug = false;
    public List<Panel> panelBreadcrumbs;
    public Animator myAnimator;

    public Panel currentPanel
    {
        get
        {
            if (panelBreadcrumbs != null && panelBreadcrumbs.Count > 0)
            {
                // The top of the trail is the current panel. This is null when the list is
                // unassigned or empty.
                return panelBreadcrumbs[panelBreadcrumbs.Count - 1];
            }
            return null;
        }
    }

    /*Overload panel loader that adds to breadcrumbs*/
    public override void LoadPanel(int panelIndex, bool replaceCurrentPanels)
    {
        //Load the new panel (usually don't replace the main panel)
        base.LoadPanel(panelIndex, replaceCurrentPanels);
        if (debug)
        {
            Debug.Log("At least I'm calling the right function");
        }

        //Create the place to store breadcrumbs if it doesn't exist
        if (panels.Length > panelIndex && panels[panelIndex] != null)
        {
            if (panelBreadcrumbs == null)
            {
                panelBreadcrumbs = new List<Panel>();
            }

            //return to a previously-visited menu
            if (panelBreadcrumbs.Count > 1)
            {
                // The loop stops before the last entry. If the loaded panel already appears
                // earlier in the trail, everything after it is cut, so revisiting returns to that
                // point instead of growing the trail. For example, A,B,C then loading B gives A,B.
                for (int i = 0; i < panelBreadcrumbs.Count - 1; i++)
                {
                    if (panelBreadcrumbs[i] == panels[panelIndex])
                    {
                        panelBreadcrumbs.RemoveRange(i + 1, panelBreadcrumbs.Count - i - 1);
                    }
                }
            }

            // A panel is appended only when it is not already on top, so loading the same panel
            // twice never stacks duplicates.
            if (panelBreadcrumbs.Count == 0 || panelBreadcrumbs[panelBreadcrumbs.Count - 1] != panels[panelIndex])
            {
                if (debug)
                {
                    Debug.Log("something isn't working?");
                }
                panelBreadcrumbs.Add(panels[panelIndex]);
            }
        }
        UpdateAnimator();
    }

    /*Hides all panels*/
    public override void HideAllPanels()
    {
        base.HideAllPanels();
    }

    /*Virtual method that hides a panel*/
    public override void HidePanel(int panelIndex)
    {
        base.HidePanel(panelIndex);
    }

    /*Revert one panel in the breadcrumb*/
    public void Backtrace()
    {
        // The panel at index 0 is never hidden or popped, so backtracking stops at the root.
        if (GetPanelIndex(currentPanel.gameObject.name) > 0)
        {
            HidePanel(GetPanelIndex(currentPanel.gameObject.name));
            // Pop only after hiding, because the hide looks the panel up through currentPanel.
            panelBreadcrumbs.RemoveAt(panelBreadcrumbs.Count - 1);

            //Show the panel after the RemoveAt()!
            if (currentPanel != null)
            {
                ShowPanel(currentPanel.gameObject.name);
            }
            UpdateAnimator();
        }
    }

    /*Virtual method that shows a panel*/
    public override void ShowPanel(int panelIndex)
    {
        base.ShowPanel(panelIndex);
    }

    public void DisableMe()
    {
        this.gameObject.SetActive(false);
    }

    public void UpdateAnimator()
    {
        if (myAnimator != null)
        {
            // This parameter name must match the one in the animator controller.
            myAnimator.SetInteger("Breadcrumb Count", panelBreadcrumbs.Count);
        }
    }
}
