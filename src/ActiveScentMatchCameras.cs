/*
 * Keeps the normal and smell free-look cameras pointing the same way when smell mode toggles.
 * Turning smell on copies the normal camera's orbit axes into the smell camera, and turning it off
 * copies them back, so the view does not jump when cameras switch.
 */
using Cinemachine;
using UnityEngine;

public class ActiveScentMatchCameras : MonoBehaviour
{
    public CinemachineFreeLook normalCamera;
    public CinemachineFreeLook smellCamera;

    private void OnEnable()
    {
        Smell.playerActiveSmell += Smell_playerActiveSmell;
    }

    private void OnDisable()
    {
        Smell.playerActiveSmell -= Smell_playerActiveSmell;
    }

    private void Smell_playerActiveSmell(bool turnOn)
    {
        if (normalCamera != null && smellCamera != null)
        {
            if (turnOn)
            {
                smellCamera.m_XAxis = normalCamera.m_XAxis;
                smellCamera.m_YAxis = normalCamera.m_YAxis;
            }
            else
            {
                normalCamera.m_XAxis = smellCamera.m_XAxis;
                normalCamera.m_YAxis = smellCamera.m_YAxis;
            }
        }
    }
}
