/*
 * Saves whether an ActivateOnTimer is running, its runActivates value and the time left to its
 * next activation. On load it either resumes the timer from those values or stops it.
 */
using UnityEngine;
using CMSimpleJSON;

public class ActivateOnTimerSaveable : Saveable
{
    public ActivateOnTimer myActivateOnTimer;

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, so an ActivateOnTimer
    /// on the same GameObject is wired up automatically when none is assigned.
    /// </summary>
    void Reset()
    {
        if (myActivateOnTimer == null)
        {
            myActivateOnTimer = GetComponent<ActivateOnTimer>();
        }
    }

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();

        try
        {
            if (myActivateOnTimer != null)
            {
                jsonClass["timerRunning"] = myActivateOnTimer.timerRunning ? "t" : "f";
                jsonClass["runActivates"] = myActivateOnTimer.runActivates.ToString();
                jsonClass["timeToNextActivation"] = myActivateOnTimer.timeToNextActivation.ToString();
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
        return jsonClass;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);
        try
        {
            // All three keys must be present. Otherwise the timer keeps whatever state it already
            // had.
            if (this.myActivateOnTimer != null && loadedData["timerRunning"] != null && loadedData["runActivates"] != null && loadedData["timeToNextActivation"] != null)
            {
                if (loadedData["timerRunning"].Value == "t")
                {
                    // Resumes with the saved remaining time and activation count, rather than
                    // restarting the timer from scratch.
                    this.myActivateOnTimer.ResumeTimer(loadedData["timeToNextActivation"].AsFloat, loadedData["runActivates"].AsInt);

                }
                else
                {
                    this.myActivateOnTimer.StopTimer();
                }
            }

        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}
