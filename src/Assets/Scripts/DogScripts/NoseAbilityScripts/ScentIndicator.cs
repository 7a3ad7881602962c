/*
 * Drives one 3D pointer for the scent ranked indicatorIndex by strength while the Smell is
 * actively smelling. It aims along the scent's direction once per flagged update and fades its
 * color from the scent's color toward white. It destroys itself once that scent drops below the
 * minimum strength, goes stale, or no longer holds that rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScentIndicator : MonoBehaviour
{
    public Smell mySmell;

    public int indicatorIndex;
    public float lookDistance;

    public GameObject indicatorBar;
    public float strengthBarRatio;
    public Image scentTypeIcon;
    public Renderer myIndicatorRenderer;

    private ScentManager.ScentData currentScentData;

    // Update is called once per frame
    void Update()
    {
        if(mySmell != null)
        {
            if(mySmell.activeSmelling == true)
            {
                currentScentData = mySmell.GetScentDataByStrengthPosition(indicatorIndex);
                if(currentScentData != null)
                {
                    // Both tests must hold: strength above the Smell's minimum, and a last
                    // detection more recent than indicatorFadeTime.
                    if(currentScentData.strength > mySmell.minStrengthToShowIndicators && (Time.time - currentScentData.lastDetectedTime < mySmell.indicatorFadeTime))
                    {
                        // updateIndicator is consumed here, so rotation and icon change again only
                        // after something sets the flag back to true.
                        if(currentScentData.updateIndicator == true)
                        {
                            this.transform.localEulerAngles = currentScentData.direction;

                            if (indicatorBar != null)
                            {
                                indicatorBar.SetActive(true);
                            }

                            if (scentTypeIcon != null)
                            {
                                scentTypeIcon.sprite = ScentManager.instance.GetScentIconForScentType(currentScentData.type);
                                scentTypeIcon.gameObject.SetActive(true);
                            }

                            currentScentData.updateIndicator = false;
                        }

                        if (myIndicatorRenderer != null)
                        {
                            // The blend factor is time since detection divided by fade time; with
                            // a fade time of 2 and 0.5 seconds elapsed, it is 0.25. sharedMaterial
                            // is edited, so every renderer using that material changes too.
                            myIndicatorRenderer.sharedMaterial.color = Color.Lerp(currentScentData.myScentColor, Color.white, (Time.time - currentScentData.lastDetectedTime)/mySmell.indicatorFadeTime);
                        }
                    }
                    else
                    {
                        if (scentTypeIcon != null)
                        {
                            Destroy(scentTypeIcon.gameObject);
                        }
                        Destroy(this.gameObject);
                    }
                }
                else
                {
                    if (scentTypeIcon != null)
                    {
                        Destroy(scentTypeIcon.gameObject);
                    }
                    Destroy(this.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Only the x and z parts are copied into the 2D vectors, and those feed just the log line. The
    /// result is Vector3.Angle of the full vectors, between 0 and 180, so adding 360 and taking the
    /// modulo returns it unchanged.
    /// </summary>
    private float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
    {
        Vector2 vecA;
        vecA = new Vector2();
        Vector2 vecB;
        vecB = new Vector2();

        vecA.x = a.x;
        vecA.y = a.z;

        vecB.x = b.x;
        vecB.y = b.z;

        float angle = Vector3.Angle(a, b);

        Debug.Log("Angle: " + angle + "A:" + a + " A2:" + vecA + "B:" + b + " B2:" + vecB);
        return (angle + 360) % 360;
    }
}
