/*
 * Damages the assigned boss once per activation and hides the indicator panel; each reference is
 * skipped if empty.
 */
using UnityEngine;

public class DamageBoss : Activatable
{
    public Boss myBoss;
    public GameObject indicatorPanel;

    protected override void VirtualActivate()
    {
        if (debug) Debug.Log("DamageBoss.Activate()", this);

        if (myBoss != null)
        {
            myBoss.TakeDamage();

        }

        if (indicatorPanel != null)
        {
            indicatorPanel.SetActive(false);
        }
    }

}
