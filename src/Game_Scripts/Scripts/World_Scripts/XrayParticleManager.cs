/*
 * Shows or hides the xRayParticles objects as the player's smell is switched on or off through
 * Smell's event; they are hidden on Start and when this component is disabled.
 */
using UnityEngine;

public class XrayParticleManager : MonoBehaviour
{
    public GameObject[] xRayParticles;
    public bool requireTalisman = false;

    public void OnEnable()
    {
        Smell.playerActiveSmell += Smell_playerActiveSmell;
    }

    public void OnDisable()
    {
        Smell.playerActiveSmell -= Smell_playerActiveSmell;
        SetActiveState(false);
    }

    private void Smell_playerActiveSmell(bool turnOn)
    {
        SetActiveState(turnOn);
    }

    public void Start()
    {
        SetActiveState(false);
    }

    public void SetActiveState(bool newState)
    {
        //Only update the particle visibility if the talisman is either not required to see it or if the flag is set.
        if (!requireTalisman || (Singleton<LevelManager>.instance_Initialised && Singleton<LevelManager>.instance.GetPersistentFlagAsBool("Have_Collectible_Highlight_Talisman")))
        {
            // With requireTalisman set and the persistent talisman flag absent, or the
            // LevelManager not initialised, nothing changes at all, hiding included.
            for (int i = 0; i < xRayParticles.Length; i++)
            {
                if (xRayParticles[i] != null)
                {
                    xRayParticles[i].SetActive(newState);
                }
            }
        }
    }

    /// <summary>
    /// Editor context-menu entries to try showing and hiding by hand.
    /// </summary>
    [ContextMenu("Test Show Xray")]
    private void TestShowXray()
    {
        SetActiveState(true);
    }

    [ContextMenu("Test Hide Xray")]
    private void TestHideXray()
    {
        SetActiveState(false);
    }
}
