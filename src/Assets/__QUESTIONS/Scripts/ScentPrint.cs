/*
 * Marks a scent print that, unless permanent, registers with FootStepManager in Start, counts
 * printLifetime down each frame, destroys itself when it runs out and unregisters on destroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScentPrint : MonoBehaviour {

    public bool ratPrint;

    public Color particleColor;

    /// <summary>
    /// Stays at -1 until Start copies printLifetime into it.
    /// </summary>
    public float currentPrintLifetime = -1;

    public float aliveTime {
        get {
            // Elapsed time. For example, printLifetime 10 with 3 left gives 7.
            return printLifetime - currentPrintLifetime;
        }
    }

    public bool permanent = false;

    public float printLifetime;

    // Start is called before the first frame update
    void Start () {
        currentPrintLifetime = printLifetime;
        if (!permanent) {
            Singleton<FootStepManager>.instance.AddScentPrint(this);
        }
    }

    // Update is called once per frame
    void Update () {
        if (!permanent) {
            if (currentPrintLifetime > 0) {
                currentPrintLifetime -= Time.deltaTime;
            } else {
                Destroy(gameObject);
            }
        }
    }

    private void OnDestroy () {
        if (!permanent && Singleton<FootStepManager>.instance != null) {
            Singleton<FootStepManager>.instance.RemoveScentPrint(this);
        }
    }

}
