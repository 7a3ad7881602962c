/*
 * Mirrors a Toggle against a setting of a Scumsnout_AI_LighthouseChase, chosen by a
 * ChangeScumsnoutAIValue type. Start copies GetValue into the toggle once, and SetValue reads the
 * toggle's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeScumsnoutAIBool : MonoBehaviour
{
    public ChangeScumsnoutAIValue.scumsnoutAIValueType myType;
    public Scumsnout_AI_LighthouseChase myAI;
    public Toggle myTOG;
    // Start is called before the first frame update
    void Start()
    {
        myTOG.isOn = GetValue();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Returns false unless a branch assigns tempVal.
    /// </summary>
    bool GetValue() {
        bool tempVal = false;
        if (myType == ChangeScumsnoutAIValue.scumsnoutAIValueType.TestThrowRocks) {
        }
        else {
        }
        return tempVal;
    }
    public void SetValue() {
        bool tempVal = myTOG.isOn;
        if (myType == ChangeScumsnoutAIValue.scumsnoutAIValueType.TestThrowRocks) {
        }
        else {
        }
    }
}
