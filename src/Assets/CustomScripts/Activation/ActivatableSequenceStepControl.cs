/// <summary>
/// When activated, locks or unlocks the step at `stepIDX` in the referenced ActivatableSequence,
/// depending on `myType`, which defaults to Unlock.
/// </summary>
public class ActivatableSequenceStepControl : Activatable
{
    public ActivatableSequence myActivatableSequence;
    public int stepIDX;
    public enum Type
    {
        Lock,
        Unlock
    }

    public Type myType = Type.Unlock;


    /// <summary>
    /// Doesn't call the base method and writes its own debug line instead; nothing happens when no
    /// sequence is assigned.
    /// </summary>
    protected override void VirtualActivate()
    {
        if (debug)
        {
            UnityEngine.Debug.Log("ActivatableSequenceStepControl.VirtualActivate()", this);
        }
        if (myActivatableSequence != null)
            {
            switch (myType)
            {
                case Type.Lock:
                    myActivatableSequence.LockStep(stepIDX);
                    break;
                case Type.Unlock:
                    myActivatableSequence.UnlockStep(stepIDX);
                    break;
                default:
                    break;
            }
        }
    }
}
