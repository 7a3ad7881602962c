/*
 * Fires myActivatables on activation only when every listed AI is inside this object's trigger and
 * that AI's current state and first behaviour pass its whitelist or blacklist. Trigger enter and
 * exit events keep each requirement's aiPresent flag up to date. VirtualActivate reads those flags
 * through AIRequirementsMet. numActivations caps how many times the activatables can fire.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateBasedOnAIPresence : Activatable
{
    [System.Serializable]
    public class AIRequirement
    {
        public Base_AI requiredAI;

        [ShowOnly]
        public bool aiPresent;

        /// <summary>
        /// Blacklist rejects an AI whose value is in the list; Whitelist rejects one whose value is
        /// not.
        /// </summary>
        public enum RequirementType { Blacklist, Whitelist }

        public RequirementType stateRequirementType;
        public List<AIEnum.AIState> stateRequirementList;

        public RequirementType behaviourRequirementType;
        public List<AIEnum.AIBehaviours> behaviourRequirementList;
    }

    public List<AIRequirement> myAIRequirements;
    public List<Activatable> myActivatables;
    /// <summary>
    /// -1 means unlimited, because only positive counts are decremented; 0 stops all further
    /// firing.
    /// </summary>
    public int numActivations = -1;

    protected void OnTriggerEnter(Collider other)
    {
        if(debug)
            Debug.Log("ActivateBasedOnAIPresence.OnTriggerEnter(" + other.name + ")", other);
        // Only colliders tagged AI or Refugee are matched. Every requirement naming the entering
        // object is marked present, so duplicate requirements for one AI stay in step.
        if(other.tag == "AI" || other.tag == "Refugee")
        {
            for(int i = myAIRequirements.Count - 1; i >= 0; i--)
            {
                if(myAIRequirements[i].requiredAI.gameObject == other.gameObject)
                {
                    myAIRequirements[i].aiPresent = true;
                }
            }
        }
    }


    protected void OnTriggerExit(Collider other)
    {

        if(debug)
            Debug.Log("ActivateBasedOnAIPresence.OnTriggerExit(" + other.name + ")", other);
        // Leaving clears presence for every requirement naming this object, so any activation
        // fails until that AI re-enters.
        if(other.tag == "AI" || other.tag == "Refugee")
        {
            for(int i = myAIRequirements.Count - 1; i >= 0; i--)
            {
                if(myAIRequirements[i].requiredAI.gameObject == other.gameObject)
                {
                    myAIRequirements[i].aiPresent = false;
                }
            }
        }
    }

    private void Awake() 
    {
        if(myAIRequirements == null)
            myAIRequirements = new List<AIRequirement>();

        // Dropping null entries and entries without an AI here lets the trigger handlers read
        // requiredAI.gameObject without a null check.
        myAIRequirements.RemoveAll(item => item == null || item.requiredAI == null);
    }

    protected override void VirtualActivate()
    {
        if(debug)
            Debug.Log("ActivateBasedOnAIPresence.VirtualActivate()", this);
        // Both the requirement check and the remaining activation count must allow firing; the
        // count is only spent when the activatables actually fire.
        if(AIRequirementsMet() && numActivations != 0)
        {
            if(debug)
                Debug.Log("ActivateBasedOnAIPresence Activating Activatables", this);
            foreach(Activatable activatable in myActivatables)
            {
                if(null != activatable)
                {
                    activatable.Activate();
                }
            }

            if(numActivations > 0)
            {
                numActivations --;
            }
        }
    }

    private bool AIRequirementsMet()
    {
        if(debug)
            Debug.Log("ActivateBasedOnAIPresence.AIRequirementsMet()", this);
        //Check each of the requirements
        if(myAIRequirements.Count > 0)
        {
            if(debug)
                Debug.Log("Requirements list has requirements in it");
            // Returns false at the first requirement that fails, so later requirements are not
            // checked.
            foreach(AIRequirement req in myAIRequirements)
            {
                if(null != req && null != req.requiredAI)
                {
                    if(debug)
                        Debug.Log("Requirement exists and has an AI", this);
                    if(!req.aiPresent)
                    {
                        return false;
                    }

                    if(debug)
                        Debug.Log("AI is present", req.requiredAI);

                    bool inStateList = req.stateRequirementList.Contains(req.requiredAI.myState);
                    switch (req.stateRequirementType)
                    {
                        case AIRequirement.RequirementType.Blacklist:
                            if(inStateList)
                                return false;
                            break;
                        case AIRequirement.RequirementType.Whitelist:
                            if(!inStateList)
                                return false;
                            break;
                    }

                    if(debug)
                        Debug.Log("AI has valid state", req.requiredAI);

                    // Only the first entry of myBehaviours is compared; an AI with no behaviours
                    // counts as not listed, so it passes a blacklist and fails a whitelist.
                    inStateList = req.requiredAI.myBehaviours.Count > 0 && req.behaviourRequirementList.Contains(req.requiredAI.myBehaviours[0]);
                    switch (req.behaviourRequirementType)
                    {
                        case AIRequirement.RequirementType.Blacklist:
                            if(inStateList)
                                return false;
                            break;
                        case AIRequirement.RequirementType.Whitelist:
                            if(!inStateList)
                                return false;
                            break;
                    }

                    if(debug)
                        Debug.Log("AI has valid behaviour", req.requiredAI);
                }
            }

            if(debug)
                Debug.Log("ActivateBasedOnAIPresence.AIRequirementsMet() is returning true", this);
            return true;
        }
        // An empty requirement list never allows firing.
        return false;
    }
}
