/*
 * StartFight sets the end time and enrols both rats, and JoinFight adds only rats that accept
 * through their own JoinFight. Once Update sees the end time pass, EndFight picks the winner,
 * adjusts every rat's reputation and fight records, tells each rat the result and destroys the
 * fight's GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

// A brawl between rats: rats join it, it lasts a while, then the strongest rat wins and the others are knocked out.
public class RatFight : MonoBehaviour
{
    public float fightDuration = 3f;
    public List<Rat_AI> participants = new List<Rat_AI>();

    /// <summary>
    /// Stays 0 until StartFight, which has to run before the first Update or the fight ends at
    /// once.
    /// </summary>
    private float endTime;

    public void StartFight(Rat_AI attacker, Rat_AI defender)
    {
        endTime = Time.time + fightDuration;
        JoinFight(attacker);
        JoinFight(defender);
    }

    public void JoinFight(Rat_AI rat)
    {
        if (rat != null && !participants.Contains(rat) && rat.JoinFight(this))
        {
            participants.Add(rat);
        }
    }

    private void Update()
    {
        if (Time.time >= endTime)
        {
            EndFight();
        }
    }

    private void EndFight()
    {
        // Drops rats destroyed during the fight before ranking.
        participants.RemoveAll(item => item == null);

        Rat_AI winner = null;
        foreach (Rat_AI rat in participants)
        {
            // Strength comes first, standing breaks ties, and a full tie keeps the earlier rat:
            // strengths 5, 7, 7 with standings 1, 2, 3 make the third rat the winner.
            if (winner == null || rat.strength > winner.strength || (rat.strength == winner.strength && rat.standing > winner.standing))
            {
                winner = rat;
            }
        }

        foreach (Rat_AI rat in participants)
        {
            bool win = rat == winner;
            if (win)
            {
                rat.reputation += rat.reputationGainOnVictory;
                if (rat.ratFightVictories == null)
                {
                    rat.ratFightVictories = new List<Rat_AI>();
                }
                rat.ratFightVictories.AddRange(participants.FindAll(item => item != rat));
            }
            else
            {
                rat.reputation -= rat.reputationLossOnDefeat;
                if (rat.ratFightDefeats == null)
                {
                    rat.ratFightDefeats = new List<Rat_AI>();
                }
                rat.ratFightDefeats.Add(winner);
            }
            rat.FightEnds(participants, win);
        }

        Destroy(gameObject);
    }
}
