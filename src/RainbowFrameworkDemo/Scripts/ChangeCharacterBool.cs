/*
 * Binds a UI Toggle to one boolean setting on a PlayerMovement, chosen by myType. Start copies the
 * current setting into the toggle. The public CharacterValueChanged writes the toggle back and has
 * no caller in this code.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeCharacterBool : MonoBehaviour
{
    public ChangeCharacterValue.characterValueType myType;
    public PlayerMovement pc;

    public Toggle myTOG;

    // Start is called before the first frame update
    void Start()
    {
        myTOG.isOn = CharacterValue();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Reads the field that matches myType. Any type not in this chain yields false.
    /// </summary>
    bool CharacterValue()
    {
        bool value = false;
        if (myType == ChangeCharacterValue.characterValueType.RotationMode)
        {
            value = pc.faceCameraDirection;
        }
        else if (myType == ChangeCharacterValue.characterValueType.InstantJump)
        {
            value = pc.instantJump;
        }
        else if (myType == ChangeCharacterValue.characterValueType.FullForceSubtract)
        {
            value = pc.startFullForceSubtract;
        }
        else if(myType == ChangeCharacterValue.characterValueType.AirControlFollow)
        {
            value = pc.airControlFollow;
        }
        else if (myType == ChangeCharacterValue.characterValueType.AdditiveForceJump)
        {
            value = pc.additiveForceJump;
        }
        return value;
    }

    /// <summary>
    /// Writes the toggle state into the field that matches myType. Any other type changes nothing.
    /// </summary>
    public void CharacterValueChanged()
    {
        bool tValue = myTOG.isOn;
        if (myType == ChangeCharacterValue.characterValueType.RotationMode)
        {
            pc.faceCameraDirection = tValue;
        }
        else if (myType == ChangeCharacterValue.characterValueType.InstantJump)
        {
            pc.instantJump = tValue;
            // Full-force subtract stays on only while instant jump is on, so turning instant jump
            // off also clears it.
            if (!pc.instantJump)
            {
                pc.startFullForceSubtract = false;
            }
        }
        else if (myType == ChangeCharacterValue.characterValueType.FullForceSubtract)
        {
            pc.startFullForceSubtract = tValue;
            // The reverse of the rule above: turning full-force subtract on forces instant jump
            // on. Other toggles that show these fields are not refreshed here.
            if (pc.startFullForceSubtract)
            {
                pc.instantJump = true;
            }
        }
        else if (myType == ChangeCharacterValue.characterValueType.AirControlFollow)
        {
            pc.airControlFollow = tValue;
        }
        else if (myType == ChangeCharacterValue.characterValueType.AdditiveForceJump)
        {
            pc.additiveForceJump = tValue;
        }
    }
}
