/*
 * Exposes an inspector-set fog id as a read-only property.
 */
using UnityEngine;

public class MapFog : MonoBehaviour {
    
	
	[SerializeField]private int _fogID;

    public int fogID{
        get{
            return _fogID;
        }
    }
}
