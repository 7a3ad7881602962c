using System.Collections.Generic;
using UnityEngine;

public class OcclusionHex : MonoBehaviour
{

    /// <summary>
    /// Occluders belonging to this hex, assigned in the Inspector.
    /// </summary>
    public List<OcclusionObject> myOccluders;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
