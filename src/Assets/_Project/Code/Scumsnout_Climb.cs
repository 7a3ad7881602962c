/*
 * Climb trigger that hands itself to an entering LighthouseChase enemy or its cart variant, which
 * then follow newPath.
 */
using UnityEngine;
using Cinemachine;

public class Scumsnout_Climb : MonoBehaviour { //all info about auto clibing area
    public CinemachineSmoothPath newPath;

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "AI"){
            // The cart variant is checked only when the LighthouseChase component is absent, so at
            // most one handler is called.
            Scumsnout_AI_LighthouseChase scumsnoutAI = other.GetComponent(typeof(Scumsnout_AI_LighthouseChase)) as Scumsnout_AI_LighthouseChase;
            if (scumsnoutAI != null) {
                scumsnoutAI.EnteredClimb(this);
            } else {
                Scumsnout_AI_LighthouseChase_Cart scumsnoutCartAI = other.GetComponent(typeof(Scumsnout_AI_LighthouseChase_Cart)) as Scumsnout_AI_LighthouseChase_Cart;
                if (scumsnoutCartAI != null) {
                    scumsnoutCartAI.EnteredClimb(this);
                }
            }            
        }
    }
}
