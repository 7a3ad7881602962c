/*
 * Stops playing sounds of the named MasterAudio sound group when this object is activated.
 */
using DarkTonic.MasterAudio;

public class StopSoundOnActivate : Activatable
{
    public string soundGroup;

    protected override void VirtualActivate() // called after player activation
    {
        MasterAudio.StopAllOfSound(soundGroup);
    }
}
