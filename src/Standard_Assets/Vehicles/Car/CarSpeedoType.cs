/*
 * Declares internal choices of which wheels are driven and whether speed is MPH or KPH.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    enum CarDriveType
    {
        FrontWheelDrive,
        RearWheelDrive,
        FourWheelDrive
    }


    enum SpeedType
    {
        MPH,
        KPH
    }
}
