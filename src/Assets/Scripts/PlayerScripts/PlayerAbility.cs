/*
 * Base for key-driven player abilities. Once the keybinds manager is initialized, Update polls the
 * named key each frame and calls UseAbility or EndAbility according to the activation type.
 * Subclasses override those two methods, and overrides of Start and Update call the base versions.
 */
using UnityEngine;

public class PlayerAbility : MonoBehaviour
{
    public enum AbilityActivationType
    {
        OnPress,
        OnRelease,
        OnPressAndRelease,
        WhilePressed
    }

    public bool debug;
    public string keyName;
    public AbilityActivationType activationType;

    public float longPressTime = 1.0f;
    public float startPressTime = 0.0f;

    protected virtual void Start()
    {
        
    }

    protected virtual void Update()
    {
        if (Singleton<KeybindsManager>.instance.initialized == true)
        {
            switch (activationType)
            {
                case AbilityActivationType.OnPress:
                    if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName) == true)
                    {
                        UseAbility();
                    }
                    break;

                case AbilityActivationType.OnRelease:
                    if (Singleton<KeybindsManager>.instance.GetButtonUp(keyName) == true)
                    {
                        UseAbility();
                    }
                    break;

                case AbilityActivationType.OnPressAndRelease:
                    if (Singleton<KeybindsManager>.instance.GetButtonDown(keyName) == true)
                    {
                        UseAbility();
                    }
                    if (Singleton<KeybindsManager>.instance.GetButtonUp(keyName) == true)
                    {
                        EndAbility();
                    }
                    break;

                // WhilePressed calls UseAbility on every frame the key is held.
                case AbilityActivationType.WhilePressed:
                    if (Singleton<KeybindsManager>.instance.GetButton(keyName) == true)
                    {
                        UseAbility();
                    }
                    break;

            }
        }
    }

    /// <summary>
    /// Subclasses that need IsLongPress call this base version to record the press time.
    /// </summary>
    protected virtual void UseAbility()
    {
        startPressTime = Time.time;
    }

    protected virtual void EndAbility()
    {

    }

    /// <summary>
    /// The held time must be strictly greater than longPressTime: with a press at 10.0 and 1.0 s,
    /// it is true at 11.2 and false at exactly 11.0.
    /// </summary>
    protected virtual bool IsLongPress()
    {
        if (startPressTime + longPressTime < Time.time)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
