/*
 * Each time the object is enabled, finds missing ShrinkAndRemove and ExplosionAtPoint components
 * on itself, then explodes and starts the shrink.
 */
using UnityEngine;

public class TriggerDestruction : MonoBehaviour
{
    public ShrinkAndRemove myShrinkNRemove;
    public ExplosionAtPoint myExplosion;

    void Start()
    {
        if (myShrinkNRemove == null)
        {
            myShrinkNRemove = GetComponent<ShrinkAndRemove>();
        }

        if (myExplosion == null)
        {
            myExplosion = GetComponent<ExplosionAtPoint>();
        }
    }

    void OnEnable()
    {
        // OnEnable runs before Start, so the lookups are done here first.
        Start();

        if (myExplosion != null)
        {
            myExplosion.Explode();
        }

        if (myShrinkNRemove != null)
        {
            myShrinkNRemove.Shrink();
        }
    }
}
