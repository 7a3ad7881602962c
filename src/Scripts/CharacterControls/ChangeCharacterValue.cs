/*
 * Lets one InputField view and edit one float tuning value on a PlayerMovement, chosen by myType.
 * Start fills the field from the movement component, and so does each PlayerMovement.defaultSet
 * event; CharacterValueChanged parses the field text and writes it back. The static
 * updateExternalValue event lets one instance tell the others to refresh. When a new jump force
 * would put the minimum above the maximum, the setter moves the other bound to match and raises
 * the event for that bound, so its own field shows the new number. Instances join both events in
 * OnEnable and leave them in OnDisable, so disabled instances miss these refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeCharacterValue : MonoBehaviour
{
    /// <summary>
    /// Chooses both the field that CharacterValue reads and the field that CharacterValueChanged
    /// writes; the two if-chains must map each type to the same field.
    /// </summary>
    public characterValueType myType;
    public PlayerMovement pc;
    public InputField myIF;
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps destroyed or inactive instances out of
    /// the static events' invocation lists.
    /// </summary>
    void OnEnable() {
        updateExternalValue += UpdateExternalValueChange;
        PlayerMovement.defaultSet += UpdateValue;
    }
    void OnDisable() {
        updateExternalValue -= UpdateExternalValueChange;
        PlayerMovement.defaultSet -= UpdateValue;
    }
    /// <summary>
    /// Every enabled instance receives every broadcast, so each one ignores types other than its
    /// own.
    /// </summary>
    void UpdateExternalValueChange(characterValueType typeUpdated) {
        if (myType == typeUpdated) {
            UpdateValue();
        }
    }
    /// <summary>
    /// ToString and float.TryParse both use the current culture, so the text written here parses
    /// back to the same value.
    /// </summary>
    void UpdateValue() {
        myIF.text = CharacterValue().ToString();
    }
    void Start() {
        UpdateValue();
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Walks the type chain and returns 0 for types with no branch, such as None, RotationMode,
    /// InstantJump or AdditiveForceJump; the field then shows 0.
    /// </summary>
    float CharacterValue() {
        float tempVal = 0f;
        if (myType == characterValueType.SneakSpeed) {
            tempVal = pc.sneakSpeed;
        }
        else if (myType == characterValueType.WalkSpeed) {
            tempVal = pc.walkSpeed;
        }
        else if (myType == characterValueType.ScurrySpeed) {
            tempVal = pc.scurrySpeed;
        }
        else if (myType == characterValueType.ShimmySpeed) {
            tempVal = pc.shimmySpeed;
        }
        else if (myType == characterValueType.AccelerationValue) {
            tempVal = pc.acceleration;
        }
        else if (myType == characterValueType.TurnSpeed) {
            tempVal = pc.turnSpeed;
        }
        else if (myType == characterValueType.MinJumpForce) {
            tempVal = pc.minJumpForce;
        }
        else if (myType == characterValueType.MaxJumpForce) {
            tempVal = pc.maxJumpForce;
        }
        else if (myType == characterValueType.TimeToMaxJump) {
            tempVal = pc.timeToMaxJump;
        }
        else if (myType == characterValueType.VerticalAirControlForce) {
            tempVal = pc.verticalAirControlForce;
        }
        else if (myType == characterValueType.HorizontalAirControlForce) {
            tempVal = pc.horizontalAirControlForce;
        }
        else if (myType == characterValueType.MaxScrambleVelocity) {
            tempVal = pc.maxVerticalForce;
        }
        else if (myType == characterValueType.ScrambleVelocityAcceleration) {
            tempVal = pc.accelerationVerticalForce;
        
        }
        else if (myType == characterValueType.BalanceSpeed) {
            tempVal = pc.balanceSpeed;
        }
        else if (myType == characterValueType.MaxJumpSpeed) {
            // The stored value is shown as it is, with no square root applied, so the user sees
            // and types the squared quantity.
            tempVal = pc.maxJumpVelocitySquared;
        }
        else if (myType == characterValueType.MaxAirborneSpeed) {
            tempVal = pc.maxAirVelocitySquared;
        }
        else if (myType == characterValueType.AirBrakeStrength) {
            tempVal = pc.airBrakeStrength;
        }
        return tempVal;
    }
    /// <summary>
    /// Static, so one invocation list is shared by every instance; it is null while nothing is
    /// subscribed, hence the null checks before raising it.
    /// </summary>
    public static event UpdatedExternalValue updateExternalValue;
    public delegate void UpdatedExternalValue(characterValueType typeUpdated);
    /// <summary>
    /// Unity stores enum fields by number, so the explicit values keep existing scene assignments
    /// on the same member even though the members are not listed in numeric order.
    /// </summary>
    public enum characterValueType {
        None = 1,
        SneakSpeed = 2,
        WalkSpeed = 3,
        ScurrySpeed = 4,
        BalanceSpeed = 18,
        ShimmySpeed = 23,
        AccelerationValue = 5,
        TurnSpeed = 6,
        RotationMode = 7,
        MinJumpForce = 8,
        MaxJumpForce = 9,
        TimeToMaxJump = 10,
        InstantJump = 11,
        FullForceSubtract = 12,
        VerticalAirControlForce = 13,
        HorizontalAirControlForce = 14,
        AirControlFollow = 15,
        MaxScrambleVelocity = 16,
        ScrambleVelocityAcceleration = 17,
        MaxJumpSpeed = 19,
        MaxAirborneSpeed = 20,
        AirBrakeStrength = 21,
        AdditiveForceJump = 22
    }

    /// <summary>
    /// If the text does not parse, nothing is written and the field keeps the unparsed text until
    /// its next refresh.
    /// </summary>
    public void CharacterValueChanged() {
        float tempVal = 0f;
        if (float.TryParse(myIF.text, out tempVal)) {
            if (myType == characterValueType.SneakSpeed) {
                    pc.sneakSpeed = tempVal;
            }
            else if (myType == characterValueType.WalkSpeed) {
                pc.walkSpeed = tempVal;
            }
            else if (myType == characterValueType.ScurrySpeed) {
                pc.scurrySpeed = tempVal;
            }
            else if (myType == characterValueType.ShimmySpeed) {
                pc.shimmySpeed = tempVal;
            }
            else if (myType == characterValueType.AccelerationValue) {
                pc.acceleration = tempVal;
            }
            else if (myType == characterValueType.TurnSpeed) {
                pc.turnSpeed = tempVal;
            }
            else if (myType == characterValueType.MinJumpForce) {
                pc.minJumpForce = tempVal;
                // Example: min 2, max 5, user enters 8 for min: max becomes 8 and the MaxJumpForce
                // field is told to refresh; this field already shows 8.
                if (pc.minJumpForce > pc.maxJumpForce) {
                    pc.maxJumpForce = pc.minJumpForce;
                    if (updateExternalValue != null) {
                        updateExternalValue(characterValueType.MaxJumpForce);
                    }
                }
            }
            else if (myType == characterValueType.MaxJumpForce) {
                pc.maxJumpForce = tempVal;
                // Mirror case: entering a max below the current min drags min down to it, and the
                // MinJumpForce field is refreshed.
                if (pc.minJumpForce > pc.maxJumpForce) {
                    pc.minJumpForce = pc.maxJumpForce;
                    if (updateExternalValue != null) {
                        updateExternalValue(characterValueType.MinJumpForce);
                    }
                }
            }
            else if (myType == characterValueType.TimeToMaxJump) {
                pc.timeToMaxJump = tempVal;
            }
            else if (myType == characterValueType.VerticalAirControlForce) {
                pc.verticalAirControlForce = tempVal;
            }
            else if (myType == characterValueType.HorizontalAirControlForce) {
                pc.horizontalAirControlForce = tempVal;
            }
            else if (myType == characterValueType.MaxScrambleVelocity) {
                pc.maxVerticalForce = tempVal;
            }
            else if (myType == characterValueType.ScrambleVelocityAcceleration) {
                pc.accelerationVerticalForce = tempVal;
            }
            else if (myType == characterValueType.BalanceSpeed) {
                pc.balanceSpeed = tempVal;
            }
            else if (myType == characterValueType.MaxJumpSpeed) {
                pc.maxJumpVelocitySquared = tempVal;
            }
            else if (myType == characterValueType.MaxAirborneSpeed) {
                pc.maxAirVelocitySquared = tempVal;
            }
            else if (myType == characterValueType.AirBrakeStrength) {
                pc.airBrakeStrength = tempVal;
            }
        }
    }
}
