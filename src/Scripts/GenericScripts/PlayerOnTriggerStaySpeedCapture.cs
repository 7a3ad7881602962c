/*
 * While a collider tagged Player is inside this trigger, checks every frame whether that
 * character's movement state matches the configured CaptureSpeed. On a match it writes a journal
 * entry, shows a dialog and reloads the last checkpoint. OnTriggerEnter stores the
 * PlayerCharacter, OnTriggerExit clears it, and Update reads it.
 */
using UnityEngine;

public class PlayerOnTriggerStaySpeedCapture : MonoBehaviour
{
    /// <summary>
    /// The movement state that triggers capture; Normal means the character is neither sneaking nor
    /// dashing.
    /// </summary>
    public enum CaptureSpeed
    {
        Sneak,
        Normal,
        Dash
    }
    public CaptureSpeed captureSpeed;
    public PlayerCharacter stayCharacter;

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            // Only the latest Player-tagged collider is kept; if it has no PlayerCharacter,
            // GetComponent yields null and Update does nothing.
            stayCharacter = other.GetComponent<PlayerCharacter>();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.tag == "Player")
        {
            // Clearing the reference stops the per-frame check until another Player-tagged
            // collider enters.
            stayCharacter = null;
        }
    }
    private void Update()
    {
        if(stayCharacter != null)
        {
            // Sneaking is tested first, so a character flagged as both sneaking and dashing counts
            // as Sneak; Normal applies only when both flags are false.
            if(stayCharacter.sneaking)
            {
                if(captureSpeed == CaptureSpeed.Sneak)
                {
                    Singleton<JournalManager>.instance.NewEntry("A Rat smelled your presence, make sure to stop your scent being able to go down the alley.", "", "Rat Smelled You");
                    Singleton<DialogBox>.instance.NewDialog("A Rat smelled your presence, make sure to stop your scent being able to go down the alley.");
                    Singleton<SaveManager>.instance.LoadLastCheckpoint();
                    return;
                }
            }
            else if(stayCharacter.dashing)
            {
                if(captureSpeed == CaptureSpeed.Dash)
                {
                    Singleton<JournalManager>.instance.NewEntry("A Rat smelled your presence, make sure to stop your scent being able to go down the alley.", "", "Rat Smelled You");
                    Singleton<DialogBox>.instance.NewDialog("A Rat smelled your presence, make sure to stop your scent being able to go down the alley.");
                    Singleton<SaveManager>.instance.LoadLastCheckpoint();
                    return;
                }
            }
            else
            {
                if(captureSpeed == CaptureSpeed.Normal)
                {
                    Singleton<JournalManager>.instance.NewEntry("A Rat smelled your presence, make sure to stop your scent being able to go down the alley.", "", "Rat Smelled You");
                    Singleton<DialogBox>.instance.NewDialog("A Rat smelled your presence, make sure to stop your scent being able to go down the alley.");
                    Singleton<SaveManager>.instance.LoadLastCheckpoint();
                }
            }
        }
    }
}
