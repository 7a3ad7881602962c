using UnityEngine;

// A door or vent that changes the wind when opened or closed; each activation toggles it and tells the scent emitters.
public class WindAlterator : Activatable
{
    public delegate void WindAlterated(bool open, int alteratorIndex);
    public static event WindAlterated windAlterated;

    public int alteratorIndex;
    public bool open;

    protected override void OnEnable()
    {
        base.OnEnable();
        LoadInitialStatus();
    }

    // Announces the state the alterator starts in
    public void LoadInitialStatus()
    {
        if (windAlterated != null)
        {
            windAlterated(open, alteratorIndex);
        }
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        open = !open;
        if (windAlterated != null)
        {
            windAlterated(open, alteratorIndex);
        }
    }
}
