/*
 * Shows a debug label that follows targetTransform and reports the scent state of a
 * PlayerScentEmitterTrigger. The label is visible only while the scent is altered, showing either
 * "Scent disabled" or the scent type, plus the seconds since the last change.
 */
using UnityEngine;
using UnityEngine.UI;

public class WSI_ScentState : MonoBehaviour
{
    public Transform targetTransform;

    public PlayerScentEmitterTrigger myPSET;

    [SerializeField] private Text myText;

    bool showing = false;

    // Start is called before the first frame update
    void Start()
    {
        // Starts hidden, so the label appears only once the scent is altered.
        StopShowing();
    }

    public void LateUpdate()
    {
        if (targetTransform != null)
        {
            transform.position = targetTransform.position;
        }
        if(myPSET != null && myPSET.scentAltered)
        {
            if(showing == false)
            {
                StartShowing();
            }

            if (myPSET.myParticleSystem.emission.enabled == false)
            {
                // The "#.0" format rounds to one decimal and drops a leading zero: 3.25 gives
                // "3.3" and 0.4 gives ".4".
                myText.text = "Scent disabled\n" + (Time.time - myPSET.timeScentLastAltered).ToString("#.0");
            }
            else
            {
                myText.text = "Scent type: " + myPSET.GetCurrentScenttype().ToString() + "\n" + (Time.time - myPSET.timeScentLastAltered).ToString("#.0");
            }
        }
        else
        {
            if(showing == true)
            {
                StopShowing();
            }
        }
    }

    void StartShowing()
    {
        showing = true;
        myText.gameObject.SetActive(true);
    }

    void StopShowing()
    {
        showing = false;
        myText.gameObject.SetActive(false);
    }


}
