/*
 * Serialises every parameter of an Animator as a type name, a parameter name and a value string,
 * stored under "pC" (the count) and "pT", "pN", "pV" plus the index. It can also save the layer-0
 * state hash and replays all of this on load. Values round-trip as text: SaveMe converts each one
 * with AnimatorParamaterValueToString, and LoadMe maps the type name back with
 * AnimatorControllerParameterTypeFromString before applying it through SetParameter.
 */
using UnityEngine;
using CMSimpleJSON;

/// <summary>
/// Makes the component's Unity callbacks run in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class AnimatorSaveable : Saveable
{
    /// <summary>
    /// When true, the current layer-0 state is saved as "cP" and replayed with Play on load.
    /// Parameters are saved either way.
    /// </summary>
    public bool saveState = true;
    public Animator myAnimator;

    /// <summary>
    /// Parameter list cached by the latest save; LoadMe does not read it.
    /// </summary>
    private AnimatorControllerParameter[] myParamaters;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            // The Animator is looked up only here. A load that runs with no Inspector reference
            // and before any save therefore restores nothing.
            if (myAnimator == null)
            {
                myAnimator = GetComponent<Animator>();
            }
            if (myAnimator != null)
            {
                myParamaters = myAnimator.parameters;
                jsonClass["pC"] = myParamaters.Length.ToString();
                if (myParamaters.Length > 0)
                {
                    for (int i = 0; i < myParamaters.Length; i++)
                    {
                        if (myParamaters[i] != null)
                        {
                            jsonClass["pT" + i] = myParamaters[i].type.ToString();
                            jsonClass["pN" + i] = myParamaters[i].name.ToString();
                            jsonClass["pV" + i] = AnimatorParamaterValueToString(myParamaters[i].name.ToString(), myParamaters[i].type);
                        }
                    }
                }

                if (saveState)
                {
                    // shortNameHash identifies the state without its layer path, which
                    // Animator.Play accepts. Only layer 0 is recorded.
                    jsonClass["cP"] = myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash.ToString();
                }
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }

        return jsonClass;
    }

    /// <summary>
    /// Returns "" when the Animator or name is missing. Bools and triggers both come out as
    /// "True"/"False", which bool.TryParse reads back. Floats use default culture formatting,
    /// matched by float.TryParse on load.
    /// </summary>
    public string AnimatorParamaterValueToString(string pName, AnimatorControllerParameterType pType)
    {
        string t = "";
        if (myAnimator != null && !string.IsNullOrEmpty(pName))
        {
            if (pType == AnimatorControllerParameterType.Bool)
            {
                t = myAnimator.GetBool(pName).ToString();
            }

            if (pType == AnimatorControllerParameterType.Float)
            {
                t = myAnimator.GetFloat(pName).ToString();
            }

            if (pType == AnimatorControllerParameterType.Int)
            {
                t = myAnimator.GetInteger(pName).ToString();
            }

            if (pType == AnimatorControllerParameterType.Trigger)
            {
                t = myAnimator.GetBool(pName).ToString();
            }
        }
        return t;
    }

    /// <summary>
    /// Compares against the enum names that ToString produced in SaveMe. An empty or unrecognised
    /// name falls back to Bool.
    /// </summary>
    public AnimatorControllerParameterType AnimatorControllerParameterTypeFromString(string input)
    {
        AnimatorControllerParameterType t = AnimatorControllerParameterType.Bool;
        if (!string.IsNullOrEmpty(input))
        {
            if (input == AnimatorControllerParameterType.Bool.ToString())
            {
                t = AnimatorControllerParameterType.Bool;
            }
            else
            {
                if (input == AnimatorControllerParameterType.Float.ToString())
                {
                    t = AnimatorControllerParameterType.Float;
                }
                else
                {
                    if (input == AnimatorControllerParameterType.Int.ToString())
                    {
                        t = AnimatorControllerParameterType.Int;
                    }
                    else
                    {
                        if (input == AnimatorControllerParameterType.Trigger.ToString())
                        {
                            t = AnimatorControllerParameterType.Trigger;
                        }
                    }
                }
            }
        }
        return t;
    }

    /// <summary>
    /// A failed TryParse leaves the default (false, 0 or 0f), so unreadable text resets the
    /// parameter rather than skipping it. A trigger is fired only when its saved value is true.
    /// </summary>
    private void SetParameter(string name, AnimatorControllerParameterType pType, string pValue)
    {
        if (myAnimator != null && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(pValue))
        {
            if (pType == AnimatorControllerParameterType.Bool)
            {
                bool value = false;
                bool.TryParse(pValue, out value);
                myAnimator.SetBool(name, value);
                return;
            }

            if (pType == AnimatorControllerParameterType.Int)
            {
                int value = 0;
                int.TryParse(pValue, out value);
                myAnimator.SetInteger(name, value);
                return;
            }

            if (pType == AnimatorControllerParameterType.Float)
            {
                float value = 0f;
                float.TryParse(pValue, out value);
                myAnimator.SetFloat(name, value);
                return;
            }

            if (pType == AnimatorControllerParameterType.Trigger)
            {
                bool value = false;
                bool.TryParse(pValue, out value);

                if (value)
                {
                    myAnimator.SetTrigger(name);
                }

                return;
            }
        }
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);
        try
        {
            if ((string)loadedData["uniqueId"] == this.uniqueId && myAnimator != null)
            {
                int newNum = 0;
                int.TryParse((string)loadedData["pC"], out newNum);
                string s = "";

                if (newNum > 0)
                {
                    AnimatorControllerParameter newParameter = new AnimatorControllerParameter();

                    for (int i = 0; i < newNum; i++)
                    {
                        s = (string)loadedData["pT" + i];

                        // Reading stops at the first index with no type or no value, and every
                        // later parameter is skipped too. For example, if pV2 is empty, only
                        // parameters 0 and 1 are restored.
                        if (string.IsNullOrEmpty(s))
                        {
                            break;
                        }
                        newParameter.type = AnimatorControllerParameterTypeFromString(s);
                        s = "";
                        // A missing name does not stop the loop; SetParameter simply ignores that
                        // entry.
                        string tempName = (string)loadedData["pN" + i];
                        s = "";
                        s = (string)loadedData["pV" + i];
                        if (string.IsNullOrEmpty(s))
                        {
                            break;
                        }
                        SetParameter(tempName, newParameter.type, s);
                        s = "";
                    }
                }

                // The state is played after the parameters are set, so it starts with the restored
                // values in place.
                if (saveState)
                {
                    int stateHash = 0;
                    if (int.TryParse((string)loadedData["cP"], out stateHash))
                    {
                        myAnimator.Play(stateHash, 0);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}
