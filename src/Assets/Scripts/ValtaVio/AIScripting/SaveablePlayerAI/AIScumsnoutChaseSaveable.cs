/*
 * Saves and restores a lighthouse-chase AI's runtime state: enable flags, rigidbody settings,
 * world position, local rotation and current AI state. Start fills unassigned references from the
 * same GameObject. SaveMe turns these values into strings, and LoadMe applies them only when the
 * loaded uniqueId matches this saveable, moving the body through the NavMeshAgent.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIScumsnoutChaseSaveable : Saveable
{
    public bool debug;

    // AI Scumsnout
    public Scumsnout_AI_LighthouseChase scumsnoutAI;
    public Rigidbody myRigidbody;
    public NavMeshAgent myNavMeshAgent;

    public bool disableOnStart;

    public override void Start()
    {
        base.Start();
        // Only fields left unassigned are looked up, and only on this GameObject.
        if(scumsnoutAI == null){
            scumsnoutAI = GetComponent(typeof(Scumsnout_AI_LighthouseChase)) as Scumsnout_AI_LighthouseChase;
        }
        if(myRigidbody == null){
            myRigidbody = GetComponent(typeof(Rigidbody)) as Rigidbody;
        }
        if(myNavMeshAgent == null){
            myNavMeshAgent = GetComponent(typeof(NavMeshAgent)) as NavMeshAgent;
        }

        // Only in play mode. With disableOnStart set, the AI's GameObject starts inactive until a
        // load or other code sets it active.
        if(scumsnoutAI != null && disableOnStart && Application.isPlaying){
            scumsnoutAI.gameObject.SetActive(false);
        }
    }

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
        // Without an AI, only the base data is returned.
        if(scumsnoutAI == null){
            return saveData;
        }

        try{
            // Booleans are stored as t or f and enums as their integer values; for example,
            // RigidbodyInterpolation.Interpolate becomes "1".
            saveData["aiEnabled"] = scumsnoutAI.enabled ? "t" : "f";
            saveData["goActive"] = scumsnoutAI.gameObject.activeSelf ? "t" : "f";
            saveData["navEnabled"] = (myNavMeshAgent != null && myNavMeshAgent.enabled) ? "t" : "f";
            saveData["rigidbodyInterpolation"] = ((int)myRigidbody.interpolation).ToString();
            saveData["rigidbodyConstraints"] = ((int)myRigidbody.constraints).ToString();
            saveData["position"] = scumsnoutAI.transform.position.x + ":" + scumsnoutAI.transform.position.y + ":" + scumsnoutAI.transform.position.z;
            saveData["rotation"] = scumsnoutAI.transform.localEulerAngles.x + ":" + scumsnoutAI.transform.localEulerAngles.y + ":" + scumsnoutAI.transform.localEulerAngles.z;
            saveData["aiState"] = ((int)scumsnoutAI.currentState).ToString();
        }catch (System.Exception e){
            throw e;
        }

        return saveData;
    }

    public override void LoadMe(CMSimpleJSON.JSONNode loadedData)
    {
        if(scumsnoutAI != null){
            if(debug){
                Debug.Log(scumsnoutAI.name + " loaded by AIScumsnoutChaseSaveable.LoadMe()", this);
            }
        }else{
            if(debug){
                Debug.Log("AIScumsnoutChaseSaveable.LoadMe() ", this);
            }
        }
        
        base.LoadMe(loadedData);

        try{
            if((string)loadedData["uniqueId"] == uniqueId){ // Now check if this is actually us
                // Any value other than t, including an absent key, restores false.
                scumsnoutAI.enabled = (loadedData["aiEnabled"].Value == "t");
                scumsnoutAI.gameObject.SetActive(loadedData["goActive"].Value == "t");
                myNavMeshAgent.enabled = (loadedData["navEnabled"].Value == "t");
                myRigidbody.interpolation = (RigidbodyInterpolation)loadedData["rigidbodyInterpolation"].AsInt;
                myRigidbody.constraints = (RigidbodyConstraints)loadedData["rigidbodyConstraints"].AsInt;
                scumsnoutAI.ResetBehaviour();

                Vector3 vec3 = Vector3.zero;
                // Needs at least three parts: 1.5:0:-3 becomes (1.5, 0, -3), while anything
                // shorter leaves Vector3.zero.
                string[] pos = ((string)loadedData["position"]).Split(':');
                if(pos.Length > 2){ // We actually have data
                    vec3.x = float.Parse(pos[0]);
                    vec3.y = float.Parse(pos[1]);
                    vec3.z = float.Parse(pos[2]);
                }
                // Warp moves the agent itself, so its internal position matches the loaded one.
                myNavMeshAgent.Warp(vec3);

                vec3 = Vector3.zero;
                string[] rot = ((string)loadedData["rotation"]).Split(':');
                if(rot.Length > 2){ // We actually have data
                    vec3.x = float.Parse(rot[0]);
                    vec3.y = float.Parse(rot[1]);
                    vec3.z = float.Parse(rot[2]);
                }
                // Rotation is restored as local Euler angles, the same form SaveMe reads it in.
                scumsnoutAI.transform.localEulerAngles = vec3;

                scumsnoutAI.ResetBehaviour();
            }
        }catch (System.Exception e){
            throw e;
        }
    }

}
