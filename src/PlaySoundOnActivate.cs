/*
 * Plays the chosen MasterAudio sound group in 3D at this object whenever it is activated.
 */
using DarkTonic.MasterAudio;

public class PlaySoundOnActivate : Activatable
{
    [SoundGroup]
    public string soundGroup;

    protected override void VirtualActivate() // called after player activation
    {
        MasterAudio.PlaySound3DAtTransformAndForget(soundGroup, transform);
    }
}
