/*
 * Picks the audio clip for the current player character, then builds the audio playable the way
 * the base asset does.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class PlayerCharacterSpecificAudioPlayableAsset : AudioPlayableAsset
{
    public AudioClip sophiaClip, liamClip;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        Debug.Log("Setting Up Playable");

        // If PlayerManager is not initialised, the clip stays unchanged and the asset plays
        // whatever clip it already holds.
        if (Singleton<PlayerManager>.instance_Initialised)
        {
            Debug.Log("Setting Up Playable for Character: " + Singleton<PlayerManager>.instance.playerCharacter);

            switch (Singleton<PlayerManager>.instance.playerCharacter)
            {
                case PlayerManager.Character.None:
                    break;
                case PlayerManager.Character.Liam:
                    clip = liamClip;
                    break;
                case PlayerManager.Character.Sophia:
                    clip = sophiaClip;
                    break;
                default:
                    break;
            }
        }

        // The base call uses the clip chosen above, so the switch must run before it.
        return base.CreatePlayable(graph, go);
    }
}
