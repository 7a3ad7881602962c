/*
 * DialogIntersection walks the table in order and plays the first entry whose race pair matches
 * the two AIs and whose cooldown has run out. It activates all of that entry's activatables and
 * stops there.
 */
using System.Collections.Generic;
using UnityEngine;

// Table of the ambient conversations between AI characters: when two of them meet, the entry for their pair of races plays (not again before its repeat time).
public class DialogInteractionMatrix : Singleton<DialogInteractionMatrix>
{
    [System.Serializable]
    public class DialogInteraction
    {
        public AIEnum.AIRace firstRace;
        public AIEnum.AIRace secondRace;
        public List<Activatable> activatables;
        /// <summary>
        /// Negative infinity lets an entry play at its first meeting whatever Time.time is.
        /// </summary>
        [HideInInspector] public float lastPlayedTime = float.NegativeInfinity;
    }

    public bool debug;
    public List<DialogInteraction> interactions;
    public float minimumRepeatTime = 30f;

    public void DialogIntersection(Base_Smell_AI firstAI, Base_Smell_AI secondAI)
    {
        foreach (DialogInteraction interaction in interactions)
        {
            // Either order of the two races matches.
            bool matches = (interaction.firstRace == firstAI.aIRace && interaction.secondRace == secondAI.aIRace)
                || (interaction.firstRace == secondAI.aIRace && interaction.secondRace == firstAI.aIRace);

            // One repeat time covers all entries but is counted per entry: an entry played at 100
            // s with the default 30 can play again from 130 s.
            if (matches && Time.time - interaction.lastPlayedTime >= minimumRepeatTime)
            {
                if (debug)
                {
                    Debug.Log("DialogInteractionMatrix: " + firstAI.AIName + " meets " + secondAI.AIName, this);
                }

                interaction.lastPlayedTime = Time.time;
                foreach (Activatable a in interaction.activatables)
                {
                    a.Activate();
                }
                return;
            }
        }
    }
}
