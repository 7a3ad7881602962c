/*
 * Animates a scent shape aligned with the MainWind object. It grows from a size of 0.5 to maxSize
 * over showDuration, then shrinks linearly to zero over maxDuration and destroys its GameObject.
 * The y scale tracks size as a fraction of maxSize, and z is always a fifth of x.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ScentRange : MonoBehaviour {
    public GameObject scent;
    public float maxSize = 8.0f;
    public float maxDuration = 30.0f;
    public float showDuration = 2.0f;
    public float currentSize;
    public float currentShowDuration = 2.0f;
    private float currentDuration;
    public bool shown;
    private Vector3 myScale;

    // Start is called before the first frame update
    void Start () {
        // Align this with the current wind
        GameObject wind = GameObject.FindGameObjectWithTag("MainWind");
        if (wind != null) {
            // Copies the wind's local rotation, or uses no rotation when no object is tagged
            // MainWind.
            transform.localEulerAngles = wind.transform.localEulerAngles;
        } else {
            transform.localEulerAngles = Vector3.zero;
        }

        currentShowDuration = 0;
        currentDuration = 0;
        currentSize = 0;
        // Starting scale, shown before the first Update begins growing it.
        myScale = new Vector3(0.5f, 0, 0.1f);
        scent.transform.localScale = myScale;
    }

    // Update is called once per frame
    void Update () {
        if (shown) {
            if (currentDuration > 0) {
                // Shrink phase. For example, maxSize 8 and maxDuration 30 with 15 s left give size
                // 4 and scale (4, 0.5, 0.8).
                currentSize = (currentDuration / maxDuration) * maxSize;
                myScale.x = currentSize;
                myScale.y = currentSize / maxSize;
                myScale.z = currentSize * 0.2f;
                scent.transform.localScale = myScale;
                currentDuration -= Time.deltaTime;
            } else {
                DestroyImmediate(gameObject);
            }
        } else {
            if (currentShowDuration < showDuration) {
                // Grow phase. For example, maxSize 8 and showDuration 2 at 1 s give 0.5 × 7.5 +
                // 0.5 = 4.25.
                currentSize = (currentShowDuration / showDuration) * (maxSize - 0.5f) + 0.5f;
                myScale.x = currentSize;
                myScale.y = currentSize / maxSize;
                myScale.z = currentSize * 0.2f;
                scent.transform.localScale = myScale;
                currentShowDuration += Time.deltaTime;
            } else {
                // Snaps to full size and starts the shrink from maxDuration.
                myScale.x = maxSize;
                myScale.y = 1;
                myScale.z = maxSize * 0.2f;
                scent.transform.localScale = myScale;
                currentDuration = maxDuration;
                shown = true;
            }

        }
    }
}
