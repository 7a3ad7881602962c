/*
 * Relays trigger contacts tagged "Marker" to the SmellPrintVisualizer on this GameObject, adding
 * colliders that enter and removing those that leave. A collider that carries a ScentPrint goes in
 * as that ScentPrint; otherwise it goes in by its transform.
 */
using UnityEngine;

[RequireComponent(typeof(SmellPrintVisualizer))]
public class SmellRange : MonoBehaviour
{
    public enum rangeType
    {
        player
    ,
        ai
    }
    public rangeType smellType;
    public GameObject myParent;

    public SmellPrintVisualizer myMarkerVis;

    public void Start()
    {
        // Falls back to the required SmellPrintVisualizer on this GameObject when none is
        // assigned.
        if (myMarkerVis == null)
        {
            myMarkerVis = GetComponent<SmellPrintVisualizer>();
        }
    }

    public void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Marker")
        {
            ScentPrint sm = c.GetComponent<ScentPrint>();
            if (sm != null)
            {
                myMarkerVis.AddScentPrint(sm);
            }
            else
            {
                myMarkerVis.AddMarker(c.transform);
            }
        }
    }

    public void OnTriggerExit(Collider c)
    {
        if (c.tag == "Marker")
        {
            // Uses the same component test as on enter, so a collider leaves the list it joined as
            // long as its components are unchanged.
            ScentPrint sm = c.GetComponent<ScentPrint>();
            if (sm != null)
            {
                myMarkerVis.RemoveScentPrint(sm);
            }
            else
            {
                myMarkerVis.RemoveMarker(c.transform);
            }
        }
    }
}
