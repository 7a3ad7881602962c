/*
 * On enable, moves this object to last sibling so UI draws it above its siblings.
 */
using UnityEngine;

public class modalToFront : MonoBehaviour {
	

    void OnEnable(){

        transform.SetAsLastSibling();

    }

 }
