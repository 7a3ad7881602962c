/*
 * Saves and restores a dolly-cart ride: whether the player is riding, the cart's track position
 * and speed, and the animator's playback speed. LoadMe also puts the ride's trigger colliders and
 * jump link into a fixed state, whatever was saved.
 */
using System;
using CMSimpleJSON;
using UnityEngine;

public class CartRideSaveable : Saveable {
    public CartRide theRide;

    public Cinemachine.CinemachineDollyCart theCart;
    public Animator theAnimator;
    public Collider startCollider;
    public Collider endCollider;
    public Collider scumJumpCollider;
    public UnityEngine.AI.NavMeshLink scumJumpLink;

    override public JSONClass SaveMe() {
        JSONClass thisData = base.SaveMe();

        try {
            if (theRide.playerInCart == true) {
                thisData["onCart"] = "tr";
            } else {
                thisData["onCart"] = "fa";
            }

            // Position and speed are written with float ToString and read back with AsFloat.
            thisData["cartPosition"] = theCart.m_Position.ToString();
            thisData["cartSpeed"] = theCart.m_Speed.ToString();
            thisData["animatorSpeed"] = theAnimator.speed.ToString();
        } catch (Exception err) {
            throw err;
        }

        return thisData;
    }

    override public void LoadMe(JSONNode loadedData) {
        base.LoadMe(loadedData);

        try {
            theRide.playerInCart = loadedData["onCart"].Value == "tr" ? true : false;
            // The player reference is not saved; it is cleared so no reference from before the
            // load survives.
            theRide.player = null;
            theCart.m_Position = loadedData["cartPosition"].AsFloat;
            theCart.m_Speed = loadedData["cartSpeed"].AsFloat;
            theAnimator.speed = loadedData["animatorSpeed"].AsFloat;

            startCollider.enabled = true;
            startCollider.gameObject.SetActive(true);
            endCollider.enabled = true;
            endCollider.gameObject.SetActive(true);
            scumJumpCollider.enabled = true;
            scumJumpCollider.gameObject.SetActive(true);
            // The link component is enabled but its GameObject is deactivated, so the jump link
            // stays off after a load while the colliders are on.
            scumJumpLink.enabled = true;
            scumJumpLink.gameObject.SetActive(false);
        } catch (Exception err) {
            throw err;
        }
    }
}
