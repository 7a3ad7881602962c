/*
 * Ends the linked cart ride when the player touches this trigger, then deactivates itself so it
 * fires only once.
 */
using UnityEngine;

public class CartRide_End : MonoBehaviour
{
    public CartRide myCartRide;

    public void OnTriggerEnter(Collider c)
    {
        if(c.gameObject == PlayerManager.instance.player && myCartRide != null)
        {
            myCartRide.EndCartRide();
            this.gameObject.SetActive(false);
        }
    }
}
