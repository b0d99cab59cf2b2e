/*
 * Pattern data for MusicGenerator: Play marks the steps that sound, Chance gates each one, Pitched
 * allows pitch shifting, and Awake caches the AudioSource.
 */
using UnityEngine;

public class MusicGeneratorTrigger : MonoBehaviour
{
    AudioSource playback;
    public bool[] Play;
    public bool Pitched;
    public float Chance = 1;

    public AudioSource Playback
    {
        get
        {
            return playback;
        }
    }

    public void Awake()
    {
        playback = GetComponent<AudioSource>();
    }
}
