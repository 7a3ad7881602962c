using UnityEngine;
using UnityEngine.Timeline;

/// <summary>
/// Activates a timeline signal after its trigger gets activated
/// </summary>
public class EmitSignalOnSignalRecieverActivatable : Activatable
{
    public SignalReceiver signalReciever;
    public SignalAsset signalAssetToEmit;

    protected override void VirtualActivate()
    {
        // The ?. skips the call when no reaction is returned for this signal.
        if(signalReciever != null && signalAssetToEmit != null)
            signalReciever.GetReaction(signalAssetToEmit)?.Invoke();
    }
}
