/*
 * Plays a list of voiced dialog lines in turn when activated, each as a 3D sound that follows its
 * speaker, then fires the finish activatables. NextLine drives the sequence: it stops the previous
 * sound, advances idx, starts the next line and subscribes itself to that sound's SoundFinished,
 * so each finished line starts the next. The list ends early when a rat that speaks in it dies or
 * is interrupted, or when a speaker's sense AI is targeting the player, a refugee, a sound or a
 * scent. Checkpoint and pause events stop, pause or resume the current line.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;

public class PlayDialogList : Activatable
{
    public List<AudioInteractions> myDialogLines;

    public List<Activatable> onFinishActivatables;

    /// <summary>
    /// Handle of the line now playing; null when nothing plays, which is what the
    /// stop-and-unsubscribe blocks test.
    /// </summary>
    PlaySoundResult myResult;

    /// <summary>
    /// Index of the current line: -1 before the first line, and equal to the list count once the
    /// list has finished.
    /// </summary>
    int idx;

    Base_AI currentSpeaker;

    /// <summary>
    /// Once set, later activations go straight to the finish activatables; nothing in this class
    /// clears it.
    /// </summary>
    bool skipDialog;

    public bool activateAfterCheckpoint;

    public DialogSequencingHelper helper;

    protected override void OnEnable()
    {
        // Death and interruption share one handler, so either event cuts lines spoken by that rat.
        Rat_AI.ratDied += RatDied;
        Rat_AI.ratInterrupted += RatDied;
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset += SaveManager_checkPointReset;
        PauseManager.pauseEvent += PauseManager_pauseEvent;
    }

    protected override void OnDisable()
    {
        Rat_AI.ratDied -= RatDied;
        Rat_AI.ratInterrupted -= RatDied;
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
        PauseManager.pauseEvent -= PauseManager_pauseEvent;
        if (myResult != null)
        {
            myResult.ActingVariation.SoundFinished -= NextLine;
            if (myResult.ActingVariation != null)
            {
                myResult.ActingVariation.Stop(false, false);
            }
        }
    }

    void RatDied(Rat_AI deadRat)
    {
        // Only reacts while a line is playing, and cancels the whole list if the rat speaks any
        // line in it, not just the current one.
        if (myResult != null && myDialogLines != null && myDialogLines.Count > 0)
        {
            foreach (AudioInteractions line in myDialogLines)
            {
                if (line.speaker == deadRat.gameObject)
                {
                    skipDialog = true;
                }
            }

            if (skipDialog)
            {
                if (myResult != null)
                {
                    myResult.ActingVariation.SoundFinished -= NextLine;
                    myResult.ActingVariation.Stop(false, false);
                    myResult = null;
                }

                // With the list cleared, a later NextLine finds no lines and only resets the
                // talking animation.
                myDialogLines.Clear();
                ActivateMyActivatables();
            }
        }
    }
    void SaveManager_checkPointResetStarted()
    {
        // Stops the current line before the checkpoint reloads and detaches NextLine, so the sound
        // cannot chain into the next line.
        if (myResult != null)
        {
            myResult.ActingVariation.SoundFinished -= NextLine;
            myResult.ActingVariation.Stop(false, false);
            myResult = null;
        }
    }

    void SaveManager_checkPointReset()
    {
        if (activateAfterCheckpoint)
        {
            ActivateMyActivatables();
        }
    }

    void PauseManager_pauseEvent(bool paused)
    {
        // idx is checked against both ends because it is -1 before the list starts and past the
        // end once it has finished.
        if (myDialogLines != null && myDialogLines.Count > 0 && idx >= 0 && idx < myDialogLines.Count &&
            myDialogLines[idx].speaker != null && !string.IsNullOrEmpty(myDialogLines[idx].audioGroup))
        {
            if (paused)
            {
                MasterAudio.PauseSoundGroupOfTransform(myDialogLines[idx].speaker.transform, myDialogLines[idx].audioGroup);
            }
            else
            {
                MasterAudio.UnpauseSoundGroupOfTransform(myDialogLines[idx].speaker.transform, myDialogLines[idx].audioGroup);
            }
        }
    }

    protected override void VirtualActivate()
    {
        if(debug)
        {
            Debug.Log("PlayDialogList.VirtualActivate()", this);
        }

        idx = -1;
        if(!skipDialog)
        {
            if (helper != null)
            {
                // Records this list as the helper's current dialog list before the first line
                // plays.
                helper.currentDialogList = this;
            }
            NextLine();
        }
        else
        {
            ActivateMyActivatables();
        }
    }

    void NextLine()
    {
        // Detaches and stops the previous line's sound, so only the new line's sound can advance
        // the list.
        if (myResult != null)
        {
            myResult.ActingVariation.SoundFinished -= NextLine;
            myResult.ActingVariation.Stop(false, false);
            myResult = null;
        }     

        if (myDialogLines != null && myDialogLines.Count > 0)
        {
            if (currentSpeaker != null)
            {
                currentSpeaker.SetTalkingAnimation(AudioInteractions.AnimationType.None);
            }

            // Example: after VirtualActivate, idx goes from -1 to 0; with three lines, the fourth
            // call makes idx 3, which is past the end and fires the finish activatables.
            ++idx;

            if(idx < 0)
            {
                idx = 0;
            }

            if (idx < myDialogLines.Count)
            {
                currentSpeaker = null;
                if(myDialogLines[idx] != null && myDialogLines[idx].speaker != null)
                {
                    currentSpeaker = myDialogLines[idx].speaker.GetComponent(typeof(Base_AI)) as Base_AI;
                }
                
                bool noLineToSay = false;

                // A sense AI engaged with the player, a refugee, a sound or a scent says nothing,
                // and skipDialog ends the rest of the list as well.
                if (currentSpeaker != null)
                {
                    Base_Sense_AI baseSenseAI = currentSpeaker as Base_Sense_AI;
                    if (baseSenseAI != null)
                    {
                        if (baseSenseAI.currentTarget != null)
                        {
                            if(baseSenseAI.currentTarget.myType == AITargetManager.AITargetType.Player ||
                                baseSenseAI.currentTarget.myType == AITargetManager.AITargetType.Refugee ||
                                baseSenseAI.currentTarget.myType == AITargetManager.AITargetType.Sound ||
                                baseSenseAI.currentTarget.myType == AITargetManager.AITargetType.Scent)
                            {
                                noLineToSay = true;
                                skipDialog = true;
                            }
                        }
                    }
                }

                if (!noLineToSay)
                {
                    // A line whose speaker has no Base_AI also ends the list here.
                    if (!skipDialog && currentSpeaker != null)
                    {
                        myResult = MasterAudio.PlaySound3DFollowTransform(myDialogLines[idx].audioGroup, myDialogLines[idx].speaker.transform);
                        if (myResult != null )
                        {
                            // Chaining NextLine to SoundFinished is what advances the list: each
                            // line starts the next when it ends.
                            myResult.ActingVariation.SoundFinished += NextLine;
                        }

                        if(currentSpeaker != null)
                        {
                            currentSpeaker.SetTalkingAnimation(myDialogLines[idx].animationType);
                        }
                    }
                    else
                    {
                        ActivateMyActivatables();
                    }    
                }
                else
                {
                    ActivateMyActivatables();
                }
            }
            else
            {
                ActivateMyActivatables();
            }
        }
        else
        {
            // With no lines at all, only the last speaker's talking animation is reset.
            if (currentSpeaker != null)
            {
                currentSpeaker.SetTalkingAnimation(AudioInteractions.AnimationType.None);
            }
        }
    }

    protected void ActivateMyActivatables()
    {
        // Null entries are skipped.
        foreach (Activatable a in onFinishActivatables)
        {
            if (a != null)
            {
                a.Activate();
            }
        }
    }
}
