/*
 * Sequences a set of MusicGeneratorTrigger sources against the DSP clock. Play waits one second
 * and then computes the current beat each frame. On even beats, every trigger whose pattern step
 * is set and whose Chance roll passes plays with a random pan. On odd beats, one random trigger is
 * played again if it played on the preceding even beat and is unpitched. Enabling starts Play and
 * disabling stops it, so re-enabling restarts the song clock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicGenerator : MonoBehaviour
{
    double dspSongTime;
    [SerializeField] MusicGeneratorTrigger[] playback;
    [SerializeField] int BPM;

    Coroutine pl;

    [SerializeField]float volume = 1;

    private void OnEnable()
    {
        if(pl == null)
        {
            pl = StartCoroutine(Play());
        }
    }
    private void OnDisable()
    {
        if (pl != null)
        {
            StopCoroutine(pl);
            pl = null;
        }
    }

    private void Start()
    {
        for (int i = 0; i < playback.Length; i++)
        {
            // Scales each source's volume once by this generator's volume.
            playback[i].Playback.volume *= volume;
        }
    }

    int previousBeat = -1;
    float shiftPitch = 1;
    IEnumerator Play()
    {
        yield return new WaitForSeconds(1);
        bool[] playedOnBeat = new bool[playback.Length];

        dspSongTime = AudioSettings.dspTime;
        while (true)
        {
            // Beats last 16/BPM seconds; for example, at BPM 120 a beat is about 0.133 s, so one
            // second of DSP time falls in beat 7.
            int beat = Mathf.FloorToInt((float)(AudioSettings.dspTime - dspSongTime) / (16f / BPM));

            // Every 1024 beats, a new pitch factor between 0.75 and 1.25 is chosen for pitched
            // triggers.
            if(beat > 0 && beat % (4 * 4 * 64) == 0)
            {
                shiftPitch = Random.Range(0.75f, 1.25f);
            }

            if (beat != previousBeat)
            {
                if(beat % 2 == 0)
                {
                    for (int i = 0; i < playback.Length; i++)
                    {
                        playedOnBeat[i] = false;

                        // Pattern steps advance every two beats and wrap at the pattern length;
                        // for example, beat 10 reads step 5 modulo Play.Length.
                        if(playback[i].Play[(beat / 2) % playback[i].Play.Length] && playback[i].Chance >= Random.value)
                        {
                            playback[i].Playback.panStereo = Random.Range(-0.3f, 0.3f);
                            if (playback[i].Pitched)
                            {
                                playback[i].Playback.pitch = shiftPitch;
                            }
                            playback[i].Playback.Play();
                            playedOnBeat[i] = true;
                        }
                    }
                }
                else
                {
                    int r = Random.Range(0, playback.Length);
                    if(playedOnBeat[r] && !playback[r].Pitched)
                    {
                        playback[r].Playback.Play();
                    }
                }
                previousBeat = beat;
            }
            yield return null; //prevent freeze
        }
    } // Play
} // MusicGenerator
