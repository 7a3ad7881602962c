using System.Collections.Generic;
using UnityEngine;

public class RatPrison : MonoBehaviour
{
    public bool debug = false;
    public List<Refugee_AI> prisoners;
    public List<Transform> prisonerSpots;
    public List<Rat_AI> guards;

    
    public delegate void PlayerInPrison(GameObject prisonObject, GameObject playerObject);
    public static event PlayerInPrison playerInPrison;

    public delegate void RefugeeInPrison(GameObject prisonObject, GameObject refugeeObject);
    public static event RefugeeInPrison refugeeInPrison;

    //PUBLIC METHODS:
    public void DeliverPrisoner(Refugee_AI newPrisoner, Rat_AI captor)
    {
        if (debug)
        {
            Debug.Log("RatPrison.DeliverPrisoner("+newPrisoner.name+", "+captor.name+")", this);
        }
        if (newPrisoner != null)
        {
            //set the position of the prisoner to new prisoner position based on current amount of prisoners
            if (prisonerSpots.Count > prisoners.Count)
            {
                // Spot index is the count before Add, so the first prisoner takes spot 0, the
                // second spot 1.
                newPrisoner.transform.position = prisonerSpots[prisoners.Count].position;
            }
            else //if there are no spots for the number of prisoners, just make the prisoner go to the center of the prison
            {
                // Prisoners beyond the listed spots all stack on the prison's own position.
                newPrisoner.transform.position = gameObject.transform.position;
            }

            //add the prisoner to the prison
            prisoners.Add(newPrisoner);
            
            newPrisoner.gameObject.SetActive(true);

            //check if prison already has a guard
            if (guards.Count > 0)
            {
                if (debug)
                {
                    Debug.Log("Prison has guard(s), see if there is one with a higher standing (reputaion * rank)", this);
                }
                // Strict comparison keeps the earliest-listed guard among equal standings.
                Rat_AI higherRankingGuard = guards[0];
                foreach (Rat_AI guard in guards)
                {
                    if (guard.standing > higherRankingGuard.standing)
                    {
                        higherRankingGuard = guard;
                    }
                }

                // On a tie the captor wins and replaces the guard.
                if (captor.standing >= higherRankingGuard.standing)
                {
                    if (debug)
                    {
                        Debug.Log("Captor has the highest standing", this);
                    }
                    //make current guard step down
                    higherRankingGuard.SetGuardStatus(false, captor, this);

                    guards.Remove(higherRankingGuard);

                    //the captor becomes a guard
                    captor.SetGuardStatus(true, higherRankingGuard, this);

                    guards.Add(captor);
                }
                else
                {
                    // A captor outranked by the guard gets no guard role and no replaced rat.
                    captor.SetGuardStatus(false, null, this);
                }
            }
            else //if the prison has no guard:
            {
                if (debug)
                {
                    Debug.Log("Prison has no guard, captor becomes one.", this);
                }

                //the captor becomes a guard
                captor.SetGuardStatus(true, null, this);
                guards.Add(captor);
            }
        }
    }

    public void ReleasePrisoner(Refugee_AI releasedPrisoner)
    {
        if (releasedPrisoner != null)
        {
            // Removes only the first matching entry; a prisoner not in the list is ignored.
            prisoners.Remove(releasedPrisoner);
        }
    }

    public void NewGuard(Rat_AI newGuard)
    {
        if (debug)
        {
            Debug.Log("RatPrison.NewGuard(" + newGuard.name + ")", this);
        }
        if (newGuard != null)
        {
            // Nothing stops the same rat being added twice.
            guards.Add(newGuard);
        }
    }

    public void LeaveGuard(Rat_AI leavingGuard)
    {
        if (debug)
        {
            Debug.Log("RatPrison.LeaveGuard(" + leavingGuard.name + ")", this);
        }
        if (leavingGuard != null)
        {
            guards.Remove(leavingGuard);
        }
    }
}
