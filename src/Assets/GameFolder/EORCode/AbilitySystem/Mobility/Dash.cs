/*
 * Dash ability that raises the character's Dash animator flag when an animator exists. Otherwise
 * it scales the character's animation speed for dashTime seconds and starts a cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dash : PlayerAbility
{
    public float dashSpeedMultiplier;
    public float dashTime;
    public float dashCooldownTime;
    /// <summary>
    /// Absolute game time (Time.time) after which the next dash may start; zero allows an immediate
    /// first dash.
    /// </summary>
    private float dashCooldownTimer;
    public PlayerCharacter myCharacter;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        dashCooldownTimer = 0f;
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    protected override void UseAbility() {
        if (Time.time > dashCooldownTimer) {
            if (myCharacter != null && myCharacter.myAnimator != null) {
                myCharacter.myAnimator.SetBool("Dash", true);
            }
            else {
                StartCoroutine(DashNow());
            }
        }
    }

    IEnumerator DashNow() {
        // The cooldown runs from the dash start. For example, at Time.time 10 with
        // dashCooldownTime 2, the next dash needs Time.time above 12.
        dashCooldownTimer = Time.time + dashCooldownTime;
        if (myCharacter != null) {
            myCharacter.animSpeedMultiplier = dashSpeedMultiplier;
        }
        yield return new WaitForSeconds(dashTime);
        if (myCharacter != null) {
            myCharacter.animSpeedMultiplier = 1f;
        }
    }
}
