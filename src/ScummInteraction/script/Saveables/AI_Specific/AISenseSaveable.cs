/*
 * Snapshots a sensing AI's runtime state and rebuilds it on load: active flag, nav agent enabled
 * state, rigidbody settings, world position and rotation, AI state, target list, timeline-control
 * flag and optional animation flags. Targets are stored by their saveable's uniqueId and resolved
 * on load by searching the AITargetManager's list, so they must be registered there with matching
 * ids first. Loading unparents the AI, warps the agent, clears its path, behaviours, targets and
 * ignore list, then forces it to think with the restored state.
 */
using UnityEngine;
using UnityEngine.AI;
using CMSimpleJSON;
using System.Collections.Generic;

public class AISenseSaveable : Saveable
{
    public bool debug;
    public Base_Sense_AI theAI;
    public XrayParticleManager theParticleManager;
    public Rigidbody theRigidbody;
    public NavMeshAgent theNavMeshAgent;
    public CharacterAnimation theCharacterAnimation;
    /// <summary>
    /// Used only when setParentOnLoad is true; it reparents this component's own transform at the
    /// end of a load.
    /// </summary>
    public Transform parentToSet;
    public bool setParentOnLoad;

    /// <summary>
    /// Fills any unassigned AI, rigidbody and nav agent references from the same GameObject.
    /// theParticleManager and theCharacterAnimation are never looked up and must be assigned in the
    /// Inspector if wanted.
    /// </summary>
    public override void Start()
    {
        base.Start();
        if (this.theAI == null)
        {
            this.theAI = this.GetComponent<Base_Sense_AI>();
        }

        if (this.theRigidbody == null)
        {
            this.theRigidbody = this.GetComponent<Rigidbody>();
        }

        if (this.theNavMeshAgent == null)
        {
            this.theNavMeshAgent = this.GetComponent<NavMeshAgent>();
        }
    }

    public override JSONClass SaveMe()
    {
        if (this.theAI != null)
        {
            if (this.debug)
            {
                Debug.Log(this.theAI.name + " saved by AISenseSaveable.SaveMe()", this);
            }
        }
        else
        {
            if (this.debug)
            {
                Debug.Log("AISenseSaveable.SaveMe() ", this);
            }
        }

        JSONClass jsonClass = base.SaveMe();
        try
        {
            // theAI and theRigidbody are read without checks here, so both must be resolved before
            // SaveMe runs.
            jsonClass["active"] = this.theAI.gameObject.activeSelf ? "t" : "f";
            if (this.theNavMeshAgent != null && this.theNavMeshAgent.enabled)
            {
                // The nav flag uses "tr"/"fa" instead of "t"/"f". LoadMe compares against "tr", so
                // the two must change together.
                jsonClass["navEnabled"] = "tr";
            }
            else
            {
                jsonClass["navEnabled"] = "fa";
            }

            jsonClass["rigidbodyUseGravity"] = this.theRigidbody.useGravity ? "t" : "f";
            jsonClass["rigidbodyisKinematic"] = this.theRigidbody.isKinematic ? "t" : "f";
            jsonClass["rigidbodyConstraints"] = ((int)this.theRigidbody.constraints).ToString();

            // Written as "x:y:z" with default float formatting, e.g. (1.5, 0, -2) becomes
            // "1.5:0:-2". LoadMe splits on ':' and parses each part back.
            jsonClass["position"] = this.theAI.transform.position.x + ":" + this.theAI.transform.position.y + ":" + this.theAI.transform.position.z;
            jsonClass["rotation"] = this.theAI.transform.eulerAngles.x + ":" + this.theAI.transform.eulerAngles.y + ":" + this.theAI.transform.eulerAngles.z;
            jsonClass["aiState"] = ((int)this.theAI.myState).ToString();
            // The count is saved separately because unsaveable targets are skipped, leaving gaps
            // in the indices. For example, with three targets where the second has no saveable,
            // aiTarget0 and aiTarget2 are written and aiTargetCount is 3.
            jsonClass["aiTargetCount"] = this.theAI.targets.Count.ToString();
            for (int i = 0; i < this.theAI.targets.Count; i++)
            {
                if (this.theAI.targets[i] != null && this.theAI.targets[i].saveable != null && !string.IsNullOrEmpty(this.theAI.targets[i].saveable.uniqueId))
                {
                    if (this.debug)
                    {
                        Debug.Log("Saving target: " + this.theAI.targets[i].name + " with UID \"" + this.theAI.targets[i].saveable.uniqueId + "\"");
                    }

                    jsonClass["aiTarget" + i] = this.theAI.targets[i].saveable.uniqueId;
                }
                else
                {
                    Debug.LogWarning("AISenseSaveable could not save AI's target!", this);
                }
            }

            jsonClass["underTimelineControl"] = this.theAI.underTimelineControl ? "t" : "f";
            if (this.theCharacterAnimation != null)
            {
                jsonClass["isSitting"] = this.theCharacterAnimation.isSitting ? "t" : "f";
                jsonClass["ignoreDialogTurning"] = this.theCharacterAnimation.ignoreDialogTurning ? "t" : "f";
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
        return jsonClass;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        if (this.theAI != null)
        {
            if (this.debug)
            {
                Debug.Log(this.theAI.name + " loaded by AISenseSaveable.LoadMe()", this);
            }

            if (this.debug)
            {
                Debug.Log(this.theAI.GetType());
            }
        }
        else
        {
            if (this.debug)
            {
                Debug.Log("AISenseSaveable.LoadMe() ", this);
            }
        }

        base.LoadMe(loadedData);
        try
        {
            // Data is applied only if it carries this saveable's uniqueId; otherwise the AI is
            // left untouched.
            if ((string)loadedData["uniqueId"] == this.uniqueId)
            {
                // Timeline control is toggled only when the state changes: the AI component is
                // disabled while the timeline drives it and re-enabled when control is handed
                // back.
                if (loadedData["underTimelineControl"].Value == "t")
                {
                    if (!this.theAI.underTimelineControl)
                    {
                        this.theAI.enabled = false;
                        this.theAI.BeginTimelineControl();
                    }
                }
                else
                {
                    if (this.theAI.underTimelineControl)
                    {
                        this.theAI.enabled = true;
                        this.theAI.EndTimelineControl();
                    }
                }

                // The AI is always detached from its parent here. Only this component's transform
                // is reparented later, and only if setParentOnLoad is set.
                this.theAI.transform.parent = null;
                this.theAI.gameObject.SetActive(loadedData["active"].Value == "t");
                this.theNavMeshAgent.enabled = loadedData["navEnabled"].Value == "tr";
                this.theRigidbody.useGravity = loadedData["rigidbodyUseGravity"].Value == "t";
                this.theRigidbody.isKinematic = loadedData["rigidbodyisKinematic"].Value == "t";
                this.theRigidbody.constraints = (RigidbodyConstraints)loadedData["rigidbodyConstraints"].AsInt;
                Vector3 parsedVector = Vector3.zero;
                // With fewer than three parts the vector stays zero, so a malformed position warps
                // the agent to the world origin. A part that is not a number makes float.Parse
                // throw.
                string[] positionParts = ((string)loadedData["position"]).Split(':');
                if (positionParts.Length > 2)
                {
                    parsedVector.x = float.Parse(positionParts[0]);
                    parsedVector.y = float.Parse(positionParts[1]);
                    parsedVector.z = float.Parse(positionParts[2]);
                }

                // Warp moves the agent and its transform together, so the agent does not pull the
                // object back to its previous navmesh position.
                this.theNavMeshAgent.Warp(parsedVector);
                parsedVector = Vector3.zero;
                string[] rotationParts = ((string)loadedData["rotation"]).Split(':');
                if (rotationParts.Length > 2)
                {
                    parsedVector.x = float.Parse(rotationParts[0]);
                    parsedVector.y = float.Parse(rotationParts[1]);
                    parsedVector.z = float.Parse(rotationParts[2]);
                }

                this.theAI.transform.eulerAngles = parsedVector;
                // ResetPath is called only on an active agent that is on a navmesh.
                if (this.theNavMeshAgent.isActiveAndEnabled && this.theNavMeshAgent.isOnNavMesh)
                {
                    this.theNavMeshAgent.ResetPath();
                }

                // Transient decision state is wiped so the forced think below starts from the
                // restored state and targets, not from what the AI was doing before the load.
                this.theAI.currentTarget = null;
                this.theAI.myState = (AIEnum.AIState)loadedData["aiState"].AsInt;
                this.theAI.myBehaviours.Clear();
                this.theAI.targets.Clear();
                List<AITarget> aitargets = Singleton<AITargetManager>.instance.GetAITargets();
                int asInt = loadedData["aiTargetCount"].AsInt;
                // Each saved id is matched against the manager's registered targets. Ids with no
                // match are dropped, so the rebuilt list can be shorter than aiTargetCount.
                for (int i = 0; i < asInt; i++)
                {
                    string text = (string)loadedData["aiTarget" + i];
                    if (this.debug)
                    {
                        Debug.Log("Trying to find target with UID \"" + text + "\"");
                    }

                    for (int j = 0; j < aitargets.Count; j++)
                    {
                        if (this.debug && aitargets[j].saveable != null)
                        {
                            Debug.Log("Comparing to target with UID \"" + aitargets[j].saveable.uniqueId + "\"");
                        }

                        if (aitargets[j].saveable != null && aitargets[j].saveable.uniqueId == text)
                        {
                            if (this.debug)
                            {
                                Debug.Log("Adding target" + aitargets[j].name + " " + aitargets[j].saveable.uniqueId);
                            }

                            this.theAI.targets.Add(aitargets[j]);
                            // Only the first target with a matching id is added.
                            break;
                        }
                    }
                }

                this.theAI.targetsToIgnore.Clear();
                this.theAI.ExternalForceThink();
                if (this.theParticleManager != null)
                {
                    for (int k = 0; k < this.theParticleManager.xRayParticles.Length; k++)
                    {
                        if (this.theParticleManager.xRayParticles[k] != null)
                        {
                            this.theParticleManager.xRayParticles[k].SetActive(false);
                        }
                    }
                }

                if (this.setParentOnLoad)
                {
                    base.transform.SetParent(this.parentToSet);
                }

                if (this.theCharacterAnimation != null)
                {
                    this.theCharacterAnimation.isSitting = loadedData["isSitting"].Value == "t";
                    this.theCharacterAnimation.ignoreDialogTurning = loadedData["ignoreDialogTurning"].Value == "t";
                    this.theCharacterAnimation.Reset();
                }
            }
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}
