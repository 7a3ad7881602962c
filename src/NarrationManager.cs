/*
 * Plays queued narration clips one after another on a single audio source. PlayNarration adds
 * clips to the queue, and Update starts the queue coroutine whenever clips are waiting and nothing
 * is marked as playing. The pause event pauses or resumes the source. A checkpoint reset or
 * StopNarration fades the audio out, empties the queue and destroys the current clip. The playing
 * flag is shared by both coroutines to keep Update from restarting the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NarrationManager : Singleton<NarrationManager>
{
    public AudioSource theSource;
    public List<AudioClip> audioFileQueue;

    public bool playing, paused;

    private void OnEnable()
    {
        PauseManager.pauseEvent += PauseEvent;
        SaveManager.checkPointResetStarted += CheckpointResetStarted;
    }

    void OnDisable()
    {
        PauseManager.pauseEvent -= PauseEvent;
        SaveManager.checkPointResetStarted -= CheckpointResetStarted;
    }

    void CheckpointResetStarted()
    {
        StopNarration();
    }

    void PauseEvent(bool p)
    {
        paused = p;
        if (playing)
        {
            //if we are pausing
            if (p)
            {
                theSource.Pause();
            }
            else//if we are coming off of pause
            {
                theSource.Play();
            }
        }
    }

    //initialize our necessary values
    void Start()
    {
        audioFileQueue = new List<AudioClip>();
    }

    private void Update()
    {
        // The playing flag set by the coroutine keeps this from starting a second copy while clips
        // remain queued.
        if (audioFileQueue != null && audioFileQueue.Count > 0 && !playing)
        {
            StartCoroutine("PlayAudioQueue");
        }
    }

    public void PlayNarration(AudioClip audioFileName)
    {
        if (audioFileQueue == null)
        {
            audioFileQueue = new List<AudioClip>();
        }
        audioFileQueue.Add(audioFileName);
    }

    IEnumerator PlayAudioQueue()
    {
        WaitForEndOfFrame frameWait = new WaitForEndOfFrame();

        playing = true;
        theSource.gameObject.SetActive(true);
        bool removed = true;
        while (audioFileQueue.Count > 0)
        {
            if (!paused)
            {
                if (!theSource.isPlaying)
                {
                    theSource.clip = audioFileQueue[0];
                    theSource.gameObject.SetActive(true);
                    theSource.Play();

                    removed = false;
                    // Waits until the clip's data is loaded before continuing.
                    while (audioFileQueue[0].loadState != AudioDataLoadState.Loaded)
                    {
                        yield return frameWait;
                    }
                }
                else if (!removed)
                {
                    // The head clip is removed once the source is already playing it, so the next
                    // loop waits for it to end before starting the following clip.
                    removed = true;
                    audioFileQueue.RemoveAt(0);
                }
            }
            yield return frameWait;
        }

        // The queue empties while the last clip is still sounding, so this waits for it to finish
        // before deactivating the source.
        while (theSource.isPlaying)
        {
            yield return frameWait;
        }

        theSource.gameObject.SetActive(false);
        playing = false;
    }

    void PlayAudio(AudioClip audioClip)
    {
        if (audioClip != null)
        {
            theSource.clip = audioClip;
            theSource.gameObject.SetActive(true);
            theSource.Play();
        }
        else
        {
            Debug.LogWarning("Audio clip needs to be assigned to the Narration Manager");
        }
    }

    public void StopNarration()
    {
        // Stopping by name works only because the queue coroutine was started by name too.
        StopCoroutine("PlayAudioQueue");
        StartCoroutine(StopPlayingNarration());
    }

    IEnumerator StopPlayingNarration()
    {
        // Holding playing true during the fade stops Update from restarting the queue.
        playing = true;
        float oldVolume = theSource.volume;
        while (theSource.volume > 0.0f)
        {
            // Fades at four volume units per second, so full volume 1 reaches zero in about a
            // quarter second. Realtime waits keep the fade running even when time scale is zero.
            theSource.volume -= Time.deltaTime / 0.25f;
            yield return new WaitForSecondsRealtime(Time.deltaTime);
        }
        audioFileQueue.Clear();
        theSource.Stop();
        theSource.gameObject.SetActive(false);
        playing = false;
        theSource.volume = oldVolume;
        if (theSource.clip != null)
        {
            // Destroys the clip asset itself, not just the reference, so that clip cannot be
            // replayed afterwards.
            DestroyImmediate(theSource.clip, true);
        }
    }
}
