/*
 * Overwrites a dolly cart's position, speed and position units on activation, each only if its own
 * flag is set.
 */
using UnityEngine;
using Cinemachine;

public class SetDollyCartValues : Activatable
{
    public CinemachineDollyCart myDollyCart;
    public bool setPosition;
    [Tooltip("New Position to set, in distance units")]
    public float newPosition;
    public bool setSpeed;
    [Tooltip("New Speed to set")]
    public float newSpeed;
    public bool setUnits;
    [Tooltip("New Units to set")]
    public CinemachinePathBase.PositionUnits positionUnits;

    protected override void VirtualActivate()
    {
        // Nothing happens, not even the base activation, while this component is disabled or no
        // cart is assigned.
        if (this.enabled && myDollyCart != null)
        {
            base.VirtualActivate();

            if (setPosition)
            {
                myDollyCart.m_Position = newPosition;
            }

            if (setSpeed)
            {
                myDollyCart.m_Speed = newSpeed;
            }

            // Units are written after the position, so a position set in the same activation is
            // read in the new units.
            if (setUnits)
            {
                myDollyCart.m_PositionUnits = positionUnits;
            }
        }
    }
}
