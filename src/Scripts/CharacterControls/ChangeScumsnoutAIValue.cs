/*
 * Lets one InputField view and edit one float setting of a Scumsnout_AI_LighthouseChase, either on
 * the AI itself or on its NavMeshAgent. Start fills the field once. SetValue parses the text and
 * writes it back. For paired minimum and maximum values, the edited value is clamped against its
 * partner instead of moving the partner. The static updateExternalValue event is then raised for
 * the edited type itself, so the field that was just typed into is rewritten with the clamped
 * number. There is no PlayerMovement.defaultSet subscription, so fields refresh only in Start and
 * on these broadcasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeScumsnoutAIValue : MonoBehaviour
{
    /// <summary>
    /// Chooses the same AI field in both GetValue and SetValue; TestThrowRocks and None have no
    /// branch in either, so they show 0 and ignore edits.
    /// </summary>
    public scumsnoutAIValueType myType;
    public Scumsnout_AI_LighthouseChase myAI;
    public InputField myIF;
    /// <summary>
    /// Paired with OnDisable so that inactive instances drop out of the static event.
    /// </summary>
    void OnEnable() {
        updateExternalValue += UpdateExternalValueChange;
    }
    void OnDisable() {
        updateExternalValue -= UpdateExternalValueChange;
    }
    void UpdateExternalValueChange(scumsnoutAIValueType typeUpdated) {
        if (myType == typeUpdated) {
            UpdateValue();
        }
    }
    void UpdateValue() {
        myIF.text = GetValue().ToString();
    }
    void Start() {
        UpdateValue();
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Acceleration and TurnSpeed are read live from the NavMeshAgent, so the field shows the
    /// agent's current value and not a copy stored on the AI.
    /// </summary>
    float GetValue() {
        float tempVal = 0f;
        if (myType == scumsnoutAIValueType.MinSpeed) {
            tempVal = myAI.minSpeed;
        }
        else if (myType == scumsnoutAIValueType.MaxSpeed) {
            tempVal = myAI.maxSpeed;
        }
        else if (myType == scumsnoutAIValueType.MinSpeedDistance) {
            tempVal = myAI.minSpeedDistance;
        }
        else if (myType == scumsnoutAIValueType.MaxSpeedDistance) {
            tempVal = myAI.maxSpeedDistance;
        }
        else if (myType == scumsnoutAIValueType.Acceleration) {
            tempVal = myAI.myNavMeshAgent.acceleration;
        }
        else if (myType == scumsnoutAIValueType.TurnSpeed) {
            tempVal = myAI.myNavMeshAgent.angularSpeed;
        }
        else if (myType == scumsnoutAIValueType.MinThrowRange) {
            tempVal = myAI.minHorizontalDistance;
        }
        else if (myType == scumsnoutAIValueType.MaxThrowRange) {
            tempVal = myAI.maxHorizontalDistance;
        }
        else if (myType == scumsnoutAIValueType.TestThrowAirTime) {
            tempVal = myAI.throwAirTime;
        }
        else if (myType == scumsnoutAIValueType.ThrowInterval) {
            tempVal = myAI.throwInterval;
        }
        return tempVal;
    }
    /// <summary>
    /// Shared by all instances of this class; it stays null until some instance is enabled.
    /// </summary>
    public static event UpdatedExternalValue updateExternalValue;
    public delegate void UpdatedExternalValue(scumsnoutAIValueType typeUpdated);
    /// <summary>
    /// Members take implicit numbers from 0 in declaration order, so inserting a member renumbers
    /// every later one and shifts any stored myType choices.
    /// </summary>
    public enum scumsnoutAIValueType {
        None,
        MinSpeed,
        MaxSpeed,
        MinSpeedDistance,
        MaxSpeedDistance,
        Acceleration,
        TurnSpeed,
        MinThrowRange,
        MaxThrowRange,
        TestThrowAirTime,
        TestThrowRocks,
        ThrowInterval
    }

    /// <summary>
    /// A failed parse changes nothing and leaves the typed text in place.
    /// </summary>
    public void SetValue() {
        float tempVal = 0f;
        if (float.TryParse(myIF.text, out tempVal)) {
            if (myType == scumsnoutAIValueType.MinSpeed) {
                myAI.minSpeed = tempVal;
                // Example: min 2, max 6, user enters 9: minSpeed becomes 6 and the MinSpeed
                // broadcast rewrites this same field from 9 to 6.
                if (myAI.minSpeed > myAI.maxSpeed) {
                    myAI.minSpeed = myAI.maxSpeed;
                    if (updateExternalValue != null) {
                        updateExternalValue(scumsnoutAIValueType.MinSpeed);
                    }
                }
            }
            else if (myType == scumsnoutAIValueType.MaxSpeed) {
                myAI.maxSpeed = tempVal;
                // Entering a max below the min raises the max back to the min, so the pair never
                // ends with min above max; the same clamp applies to the distance and throw-range
                // pairs below.
                if (myAI.minSpeed > myAI.maxSpeed) {
                    myAI.maxSpeed = myAI.minSpeed;
                    if (updateExternalValue != null) {
                        updateExternalValue(scumsnoutAIValueType.MaxSpeed);
                    }
                }
            }
            else if (myType == scumsnoutAIValueType.MinSpeedDistance) {
                myAI.minSpeedDistance = tempVal;
                if (myAI.minSpeedDistance > myAI.maxSpeedDistance) {
                    myAI.minSpeedDistance = myAI.maxSpeedDistance;
                    if (updateExternalValue != null) {
                        updateExternalValue(scumsnoutAIValueType.MinSpeedDistance);
                    }
                }
            }
            else if (myType == scumsnoutAIValueType.MaxSpeedDistance) {
                myAI.maxSpeedDistance = tempVal;
                if (myAI.minSpeedDistance > myAI.maxSpeedDistance) {
                    myAI.maxSpeedDistance = myAI.minSpeedDistance;
                    if (updateExternalValue != null) {
                        updateExternalValue(scumsnoutAIValueType.MaxSpeedDistance);
                    }
                }
            }
            else if (myType == scumsnoutAIValueType.Acceleration) {
                // Writes straight to the NavMeshAgent, so the change applies to the agent's
                // steering with nothing stored on the AI component.
                myAI.myNavMeshAgent.acceleration = tempVal;
            }
            else if (myType == scumsnoutAIValueType.TurnSpeed) {
                myAI.myNavMeshAgent.angularSpeed = tempVal;
            }
            else if (myType == scumsnoutAIValueType.MinThrowRange) {
                myAI.minHorizontalDistance = tempVal;
                if (myAI.minHorizontalDistance > myAI.maxHorizontalDistance) {
                    myAI.minHorizontalDistance = myAI.maxHorizontalDistance;
                    if (updateExternalValue != null) {
                        updateExternalValue(scumsnoutAIValueType.MinThrowRange);
                    }
                }
            }
            else if (myType == scumsnoutAIValueType.MaxThrowRange) {
                myAI.maxHorizontalDistance = tempVal;
                if (myAI.minHorizontalDistance > myAI.maxHorizontalDistance) {
                    myAI.maxHorizontalDistance = myAI.minHorizontalDistance;
                    if (updateExternalValue != null) {
                        updateExternalValue(scumsnoutAIValueType.MaxThrowRange);
                    }
                }
            }
            else if (myType == scumsnoutAIValueType.TestThrowAirTime) {
                myAI.throwAirTime = tempVal;
            }
            else if (myType == scumsnoutAIValueType.ThrowInterval) {
                myAI.throwInterval = tempVal;
            }
        }
    }
}
