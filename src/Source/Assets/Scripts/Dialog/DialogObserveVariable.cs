/*
 * Watches one Ink story variable through DialogManager's change events, keeps its latest value in
 * the public field for its type, and activates an Activatable whenever the variable changes to the
 * configured test value. Subscriptions follow enable and disable. On each story load the variable
 * is registered for observation. An integer variable is also read at once, because change events
 * only arrive after the value changes.
 */
using UnityEngine;

public class DialogObserveVariable : MonoBehaviour
{
    [SerializeField]
    string myVariable;

    [SerializeField]
    DialogManager.VariableType varType;

    [SerializeField]
    bool testBool;
    [SerializeField]
    int testInt;
    [SerializeField]
    string testString;
    [SerializeField]
    Activatable myActivation;

    public int currIntValue;
    public string currStringValue;
    public bool currBoolValue;

    void OnEnable()
    {
        DialogManager.storyLoaded += StoryLoaded;
        DialogManager.intDialogVariableChanged += IntDialogVariableChanged;
        DialogManager.boolDialogVariableChanged += BoolDialogVariableChanged;
        DialogManager.stringDialogVariableChanged += StringDialogVariableChanged;
    }

    void OnDisable()
    {
        DialogManager.storyLoaded -= StoryLoaded;
        DialogManager.intDialogVariableChanged -= IntDialogVariableChanged;
        DialogManager.boolDialogVariableChanged -= BoolDialogVariableChanged;
        DialogManager.stringDialogVariableChanged -= StringDialogVariableChanged;
    }

    void StoryLoaded()
    {
        // Register the value observer
        if (myVariable != "")
        {
            Debug.Log("Observe Variable: " + myVariable);
            // Nothing is registered when the variable name is empty.
            Singleton<DialogManager>.instance.ObserveVariable(myVariable, varType);

            // Assign the current value (will not update until the value changes in Ink)
            if (varType == DialogManager.VariableType.integer)
            {
                Debug.Log("Get Variable Observed: " + myVariable);
                currIntValue = Singleton<DialogManager>.instance.GetStoryVariable(myVariable);
            }
        }
    }

    void IntDialogVariableChanged(string variable, int value)
    {
        if (variable == myVariable)
        {
            Debug.Log("Variable Observed: " + variable + " Value: " + value);
            currIntValue = value;
        }

        // Fires on every change that lands on testInt, so a value that leaves and returns triggers
        // again; for example, with testInt 3, a change from 2 to 3 activates and a change from 3
        // to 4 does not.
        if (variable == myVariable && testInt == value && myActivation != null)
        {
            myActivation.Activate();
        }
    }

    void BoolDialogVariableChanged(string variable, bool value)
    {
        if (variable == myVariable)
        {
            Debug.Log("Variable Observed: " + variable + " Value: " + value.ToString());
            currBoolValue = value;
        }

        // The variable name must match as well, so changes to other observed variables never
        // trigger this object.
        if (variable == myVariable && testBool == value && myActivation != null)
        {
            myActivation.Activate();
        }
    }

    void StringDialogVariableChanged(string variable, string value)
    {
        if (variable == myVariable)
        {
            Debug.Log("Variable Observed: " + variable + " Value: " + value);
            currStringValue = value;
        }

        if (variable == myVariable && testString == value && myActivation != null)
        {
            myActivation.Activate();
        }
    }
}
