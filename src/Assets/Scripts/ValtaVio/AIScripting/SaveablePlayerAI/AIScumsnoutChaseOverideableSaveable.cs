/*
 * Extends the chase saveable so that one save can record a position and/or rotation from another
 * transform instead of the AI's own. The inherited SaveMe writes every field first, then this
 * override rewrites the same keys so its values win. Loading is inherited unchanged.
 */
using UnityEngine;

public class AIScumsnoutChaseOverideableSaveable : AIScumsnoutChaseSaveable
{
    public bool overridePosition;
    public bool overrideRotation;
    public Transform overrideInformation;

    public override CMSimpleJSON.JSONClass SaveMe()
    {
        if(scumsnoutAI != null){
            if(debug){
                Debug.Log(scumsnoutAI.name + " saved by AIScumsnoutChaseSaveable.SaveMe()", this);
            }
        }else{
            if(debug){
                Debug.Log("AIScumsnoutChaseSaveable.SaveMe() ", this);
            }
        }

        CMSimpleJSON.JSONClass saveData = base.SaveMe();
        if(scumsnoutAI == null){
            return saveData;
        }

        try{
            saveData["aiEnabled"] = scumsnoutAI.enabled ? "t" : "f";
            saveData["goActive"] = scumsnoutAI.gameObject.activeSelf ? "t" : "f";
            saveData["navEnabled"] = (myNavMeshAgent != null && myNavMeshAgent.enabled) ? "t" : "f";
            saveData["rigidbodyInterpolation"] = ((int)myRigidbody.interpolation).ToString();
            saveData["rigidbodyConstraints"] = ((int)myRigidbody.constraints).ToString();
            // Position is written as x:y:z in world space, the format LoadMe splits on ':'. The
            // override applies only when its flag is set and overrideInformation is assigned.
            if(overridePosition && overrideInformation != null){ //Then use it
                saveData["position"] = overrideInformation.position.x + ":" + overrideInformation.position.y + ":" + overrideInformation.position.z;
            }else{ // Use AI position
                saveData["position"] = scumsnoutAI.transform.position.x + ":" + scumsnoutAI.transform.position.y + ":" + scumsnoutAI.transform.position.z;
            }
            if(overrideRotation && overrideInformation != null){ //Then use it
                saveData["rotation"] = overrideInformation.localEulerAngles.x + ":" + overrideInformation.localEulerAngles.y + ":" + overrideInformation.localEulerAngles.z;
            }else{ // Use AI rotation
                saveData["rotation"] = scumsnoutAI.transform.localEulerAngles.x + ":" + scumsnoutAI.transform.localEulerAngles.y + ":" + scumsnoutAI.transform.localEulerAngles.z;
            }
            saveData["aiState"] = ((int)scumsnoutAI.currentState).ToString();

            // The override lasts for one save: the flags and transform are cleared after a
            // successful write, so the next save uses the AI's own transform again.
            overridePosition = false;
            overrideRotation = false;
            overrideInformation = null;
        }catch (System.Exception e){
            throw e;
        }

        return saveData;
    }

}
