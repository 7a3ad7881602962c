/*
 * On activation, starts a coroutine that makes the crate on startNode follow animationParent
 * through its ParentConstraint for animationDelay seconds. Afterwards it gives the crate to
 * endNode, or detaches it from the grid when endNode is unset. Before the wait, the end node is
 * marked occupied and the start node's crate reference is cleared; the start node's cratePresent
 * flag is only cleared at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;

public class TransferSlideCrateActivatable : Activatable
{
    public SlideCratePuzzleNode startNode;
    public SlideCratePuzzleNode endNode;
    public float animationDelay;
    public Transform animationParent;

    protected override void VirtualActivate()
    {
        if(debug){
            Debug.Log("SlideCrateElevatorActivatable.VirtualActivate()", this);
        }
        StartCoroutine(TransitionCrate());
    }

    IEnumerator TransitionCrate(){
        if(startNode == null){
            yield break;
        }
        SlideCrate currentCrate = startNode.currentCrate;
        if(currentCrate == null){
            yield break;
        }

        if (endNode != null)
        {
            startNode.currentCrate = null;
            endNode.cratePresent = true;
        }

        ParentConstraint parentConstraint = currentCrate.GetComponent<ParentConstraint>();
        bool pcPrevActive = false;
        if(parentConstraint != null){ // Then we can control where it's gonna draw from
            // A crate that is still sliding is taken off its node, stopped and snapped onto
            // startNode before the constraint takes over.
            if(currentCrate.isMoving && startNode != null){
                currentCrate.RemoveCurrentNode(true);
                currentCrate.StopCrate();
                currentCrate.transform.position = startNode.transform.position + currentCrate.nodePositionOffset;
            }
            ConstraintSource source = new ConstraintSource();
            source.sourceTransform = animationParent;
            source.weight = 1f;
            parentConstraint.SetSources(new List<ConstraintSource> { source });
            pcPrevActive = parentConstraint.constraintActive;
            // The offset is the crate's current displacement from animationParent, so enabling the
            // constraint moves it from where it stands rather than pulling it to the parent's
            // origin.
            parentConstraint.SetTranslationOffset(0, currentCrate.transform.position - animationParent.transform.position);
            parentConstraint.constraintActive = true;
        }

        yield return new WaitForSeconds(animationDelay);


        // Here see if we need to reset position and rotation
        if (parentConstraint != null){
            // Clears the sources and restores the previous active state, so the constraint no
            // longer drives the crate.
            parentConstraint.SetSources(new List<ConstraintSource>());
            parentConstraint.constraintActive = pcPrevActive;
        }
        if (endNode != null)
        {
            currentCrate.SetCurrentNode(endNode);
        }else{
            currentCrate.RemoveCurrentNode(false);
        }
        // Skipped when start and end are the same node; otherwise it would unmark the crate just
        // placed there.
        if(startNode != null && startNode != endNode){
            startNode.cratePresent = false;
        }
        
    }
}
