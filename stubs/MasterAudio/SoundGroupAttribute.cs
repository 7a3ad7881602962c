// Stand-in for Master Audio's [SoundGroup] attribute (DarkTonic.MasterAudio.SoundGroupAttribute): marks a string field that names a sound group.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SoundGroupAttribute : PropertyAttribute { }
}
