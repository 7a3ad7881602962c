/*
 * Lets one InputField view and edit one slingshot or player setting: the value at the first or
 * last key of the slingshot power curve, the character's move-speed multiplier, or the camera's
 * sensitivity on one axis. Sensitivity is shown multiplied by 100 and divided by 100 on the way
 * back. As in the character panel, fields refresh in Start, on PlayerMovement.defaultSet, and on
 * this class's own static updateExternalValue event. CharacterValueChanged parses the text and
 * writes it to whichever target myType selects.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeSlingshotValue : MonoBehaviour
{
    public slingshotValueType myType;
    public PlayerCharacter pc;
    public Slingshot mySlingshot;
    public CInputToCMachinePOVInput myCameraControl;
    public InputField myIF;
    void OnEnable() {
        updateExternalValue += UpdateExternalValueChange;
        PlayerMovement.defaultSet += UpdateValue;
    }
    void OnDisable() {
        updateExternalValue -= UpdateExternalValueChange;
        PlayerMovement.defaultSet -= UpdateValue;
    }
    void UpdateExternalValueChange(slingshotValueType typeUpdated) {
        if (myType == typeUpdated) {
            UpdateValue();
        }
    }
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
    float CharacterValue() {
        float tempVal = 0f;
        if (myType == slingshotValueType.MinPower) {
            // The first and last key give the curve's end values; a curve with no keys would make
            // both indexes invalid.
            tempVal = mySlingshot.powerCurve.keys[0].value;
        }
        else if (myType == slingshotValueType.MaxPower) {
            tempVal = mySlingshot.powerCurve.keys[mySlingshot.powerCurve.length - 1].value;
        }
        else if (myType == slingshotValueType.SneakSpeed) {
            tempVal = pc.m_MoveSpeedMultiplier;
        }
        else if (myType == slingshotValueType.XSpeed) {
            Debug.Log(myCameraControl.mouseSensitivity.x);
            // Example: a mouse sensitivity of 0.02 is shown as 2.
            tempVal = myCameraControl.mouseSensitivity.x * 100f;
        }
        else if (myType == slingshotValueType.YSpeed) {
            Debug.Log(myCameraControl.mouseSensitivity.y);
            tempVal = myCameraControl.mouseSensitivity.y * 100f;
        }
        return tempVal;
    }
    public static event UpdatedExternalValue updateExternalValue;
    public delegate void UpdatedExternalValue(slingshotValueType typeUpdated);
    public enum slingshotValueType {
        None = 1,
        MinPower = 2,
        MaxPower = 3,
        SneakSpeed = 4,
        XSpeed = 5,
        YSpeed = 6
    }

    public void CharacterValueChanged() {
        float tempVal = 0f;
        if (float.TryParse(myIF.text, out tempVal)) {
            if (myType == slingshotValueType.MinPower) {
                // AnimationCurve.keys returns a copy of the array, so the edited array must be
                // assigned back for the curve to change.
                Keyframe[] keys = mySlingshot.powerCurve.keys;
                keys[0].value = tempVal;
                mySlingshot.powerCurve.keys = keys;
            }
            else if (myType == slingshotValueType.MaxPower) {
                Keyframe[] keys = mySlingshot.powerCurve.keys;
                keys[keys.Length - 1].value = tempVal;
                mySlingshot.powerCurve.keys = keys;
            }
            else if (myType == slingshotValueType.SneakSpeed) {
                pc.m_MoveSpeedMultiplier = tempVal;
            }
            else if (myType == slingshotValueType.XSpeed) {
                // Example: typing 3 sets both mouse and controller sensitivity to 0.03; only the
                // mouse value is read back for display.
                myCameraControl.mouseSensitivity.x = tempVal / 100f;
                myCameraControl.controllerSensitivity.x = tempVal / 100f;
            }
            else if (myType == slingshotValueType.YSpeed) {
                myCameraControl.mouseSensitivity.y = tempVal/ 100f;
                myCameraControl.controllerSensitivity.y = tempVal / 100f;
            }
        }
    }
}
