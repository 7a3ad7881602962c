/*
 * Shows a screen-edge HUD sector for scents the nose picks up passively. Each frame, while the
 * Smell is not actively smelling, it turns each scent's direction into a camera-relative angle. If
 * that angle falls inside this HUD's 90 degree sector, it tints the background and adds one icon
 * per scent type. Icons live for about one second, tracked in three parallel lists that share
 * indices, and the animator's scentDetected flag stays on while any icon is alive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScentGUI : MonoBehaviour
{
    public Animator myAnimator;

    public Smell mySmell;
    public Camera followCamera;

    public Image bgImage;

    public int indicatorIndex;
    /// <summary>
    /// ShouldIActivate treats a value of 0 as a special case whose sector also covers angles just
    /// below 360.
    /// </summary>
    public float myAngle;//sector of the screen this hud floats in. 0 is top, in the middle, 360 also (in doodoo)

    private ScentManager.ScentData currentScentData;
    public float showTime;

    public GameObject scentImageHolder;
    public GameObject imagePrefab;
    /// <summary>
    /// scentLoaded, scentImages and myScents are parallel lists: index x in each refers to the same
    /// icon's expiry time, object and scent data, so every add and remove must touch all three
    /// together.
    /// </summary>
    public List<float> scentLoaded;
    public List<string> scentString;
    public List<GameObject> scentImages;
    public List<ScentManager.ScentData> myScents;
    public float fadeTime = 0.5f;
    public bool showing;
    public bool activeScent;

    public RectTransform imageIconTransform;

    // Start is called before the first frame update
    void Start()
    {
        // Adding 360 before the modulo keeps negative inspector values in range; for example, -90
        // becomes 270.
        myAngle = (myAngle + 360) % 360;
        if(myAnimator != null)
        {
            myAnimator.SetBool("scentDetected", false);
        }
        // Fresh lists replace any set in the inspector, so the three parallel lists start empty
        // and equal in length.
        scentLoaded = new List<float>();
        scentString = new List<string>();
        scentImages = new List<GameObject>();
        myScents = new List<ScentManager.ScentData>();
    }

    /// <summary>
    /// Maps a 0..360 angle to one of four quarter sectors, mirrored: 100 gives 270 and 250 gives
    /// 90, while both ends of the circle give 0.
    /// </summary>
    float SmellDirection(float noseDirection)
    {
        float retVal = 0;

        if (noseDirection <= 45)
        {
            retVal = 0;
        } else if (noseDirection > 45 && noseDirection <= 135)
        {
            retVal = 270;
        } else if (noseDirection > 135 && noseDirection <= 225)
        {
            retVal = 180;
        } else if (noseDirection > 225 && noseDirection <= 315)
        {
            retVal = 90;
        } else if (noseDirection > 315)
        {
            retVal = 0;
        }
        return retVal;
    }

    // Update is called once per frame
    void Update()
    {
        if(mySmell != null)
        {
            // Reset each frame so that only the first scent in the list whose angle falls in this
            // sector sets the color and may add an icon.
            activeScent = false;

            //do for all detected objects
            if(mySmell.activeSmelling == false)
            {
                if (mySmell.myScentData != null)
                {
                    if (mySmell.myScentData.Count > 0)
                    {
                        foreach (ScentManager.ScentData checkData in mySmell.myScentData)
                        {
                            currentScentData = checkData;
                            if (currentScentData != null)
                            {
                                float cameraYaw = followCamera.transform.localEulerAngles.y;
                                float scoutYaw = mySmell.transform.localEulerAngles.y;

                                float pointToScentAngle = currentScentData.direction.y;

                                // Turns the scent's yaw into one relative to the camera. Example:
                                // camera yaw 90, scent yaw 30 and scout yaw 0 give (360 - 90 + 30
                                // + 0) % 360 = 300.
                                float rawValue = (360 - cameraYaw + pointToScentAngle + scoutYaw) % 360;

                                if(ShouldIActivate(rawValue) && activeScent == false)
                                {
                                    activeScent = true;

                                    if(bgImage != null)
                                    {
                                        bgImage.material.color = currentScentData.myScentColor;
                                    }

                                    // A scent type already shown only has its data refreshed
                                    // inside HasScentIcon. Otherwise a 20 by 20 icon is parented
                                    // under the holder and given an expiry one second ahead.
                                    if (HasScentIcon(currentScentData) == false)
                                    {
                                        GameObject scentIcon = Instantiate(imagePrefab);
                                        scentIcon.GetComponent<Image>().sprite = ScentManager.instance.GetScentIconForScentType(currentScentData.type);
                                        RectTransform iconRect = scentIcon.GetComponent<RectTransform>();
                                        iconRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 20);
                                        iconRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 20);

                                        scentIcon.transform.SetParent(scentImageHolder.transform);
                                        scentImages.Add(scentIcon);
                                        scentLoaded.Add(Time.time + 1f);
                                        myScents.Add(currentScentData);
                                    }
                                }

                            }
                        }
                        
                    }
                }
            }
        }

        // Icons are added only while not actively smelling, and the flag follows whether any icon
        // is still alive.
        if(mySmell.activeSmelling == false && scentLoaded.Count > 0)
        {
            myAnimator.SetBool("scentDetected", true);
        } else
        {
            myAnimator.SetBool("scentDetected", false);
        }

        if(scentLoaded.Count > 0)
        {
            // Walking backwards lets RemoveAt run without shifting indices still to be checked.
            // The same index is removed from all three lists to keep them aligned.
            for (int x = scentLoaded.Count - 1; x >= 0; x--)
            {
                if(scentLoaded[x] < Time.time)
                {
                    scentLoaded.RemoveAt(x);
                    Destroy(scentImages[x]);
                    scentImages.RemoveAt(x);
                    myScents.RemoveAt(x);
                }
            }
        }
    }

    /// <summary>
    /// Tests whether an angle lies in this HUD's 90 degree sector, from 45 below myAngle
    /// (exclusive) to 45 above (inclusive). For myAngle 90, 100 passes and 40 fails. For myAngle 0,
    /// the first branch also accepts 350, because that sector crosses 360.
    /// </summary>
    public bool ShouldIActivate(float sentAngle)
    {
        bool retVal = false;

        float normalized = (sentAngle + 360) % 360;

        if ((normalized > 315 || normalized <= 45) && myAngle == 0)
        {
            retVal = true;
        }
        else if(normalized > myAngle - 45 && normalized <= myAngle + 45)
        {
            retVal = true;
        }

        return retVal;
    }

    /// <summary>
    /// Matches on the ScentEmitter scent type of each source object rather than on the data
    /// instance, so two emitters of one type share an icon. Each match pushes that stored data's
    /// lastDetectedTime one second ahead; the icon's expiry in scentLoaded is left as it is.
    /// </summary>
    public bool HasScentIcon(ScentManager.ScentData checkMe)
    {
        bool retVal = false;

        foreach(ScentManager.ScentData loopData in myScents)
        {
            if(loopData.sourceObject.GetComponent <ScentEmitter>().myScentType == checkMe.sourceObject.GetComponent<ScentEmitter>().myScentType)
            {
                retVal = true;
                loopData.lastDetectedTime = Time.time + 1f;
            }
        }

        return retVal;
    }
}
