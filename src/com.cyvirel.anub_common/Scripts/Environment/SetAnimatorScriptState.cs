/*
 * Applies dialog settings to a set of character animation components when activated. For each one
 * it updates the sitting flag, then the ignore-turning flag, and then may start the conversation
 * animations. Each flag follows its own True, False or Toggle rule, and every step skips null
 * characters.
 */
using UnityEngine;

public class SetAnimatorScriptState : Activatable
{
    public enum CharacterAnimationState
    {
        [InspectorName("Do Not Override")]
        LeaveAsIs = 0,
        [InspectorName("Enter Conversation Animations")]
        Conversation = 1,
    }

    public CharacterAnimation[] targetCharacters;

    [Tooltip("During dialog, if this is checked the character will be sitting instead of standing")]
    public BooleanStateChange isSitting;

    [Tooltip("During dialog, if this is checked do not turn this character towards the player")]
    public BooleanStateChange ignoreTurning;

    public CharacterAnimationState newState;

    public void Awake()
    {
        // Replaces an unset array with an empty one, so the loop in VirtualActivate never runs
        // over null.
        if (targetCharacters == null)
        {
            targetCharacters = new CharacterAnimation[0];
        }
    }

    protected override void VirtualActivate()
    {
        foreach (CharacterAnimation ca in targetCharacters)
        {
            // The flags change before BeginTalking runs, so anything it reads from them already
            // holds the new values.
            SetIsSitting(ca);
            SetIgnoreTurning(ca);
            SetNewAnimationState(ca);
        }
    }

    void SetIsSitting(CharacterAnimation targetCA)
    {
        if (targetCA != null)
        {
            // A value other than True, False and Toggle matches no case and leaves isSitting
            // unchanged.
            switch (isSitting)
            {
                case BooleanStateChange.True:
                    targetCA.isSitting = true;
                    break;
                case BooleanStateChange.False:
                    targetCA.isSitting = false;
                    break;
                case BooleanStateChange.Toggle:
                    // Toggle flips each character's own current value, so characters that differ
                    // stay different.
                    targetCA.isSitting = !targetCA.isSitting;
                    break;
            }
        }
    }

    void SetIgnoreTurning(CharacterAnimation targetCA)
    {
        if (targetCA != null)
        {
            switch (ignoreTurning)
            {
                case BooleanStateChange.True:
                    targetCA.ignoreDialogTurning = true;
                    break;
                case BooleanStateChange.False:
                    targetCA.ignoreDialogTurning = false;
                    break;
                case BooleanStateChange.Toggle:
                    targetCA.ignoreDialogTurning = !targetCA.ignoreDialogTurning;
                    break;
            }
        }
    }

    public void SetNewAnimationState(CharacterAnimation targetCA)
    {
        if (targetCA != null)
        {
            // Only Conversation acts; LeaveAsIs matches no case, so the character's animation
            // state is left alone.
            switch (newState)
            {
                case CharacterAnimationState.Conversation:
                    targetCA.BeginTalking();
                    break;
            }
        }
    }
}
