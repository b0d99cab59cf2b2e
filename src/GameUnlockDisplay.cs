/*
 * Every 30 seconds, recomputes how many game scenes are unlocked from the Wins and Time settings.
 * When the count rises, it shows the newly unlocked scene for five seconds and raises the audio
 * and effect events. The count is capped at the number of scenes, and the comparison starts from
 * the value computed when Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GameUnlockDisplay : MonoBehaviour
{
    [SerializeField] MiniGames games;

    [SerializeField] TMP_Text text;

    public static event ArenaEffects.FlashRequestHandler OnUnlockFX;
    public static event Audio.TTSRequestHandler OnUnlockAudio;

    IEnumerator Start()
    {
        string baseText = text.text;

        int wins = Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.Wins));
        int halfHours = Mathf.FloorToInt(Settings.CheckSetting(Settings.Setting.Time) * 2);

        // Example: Wins 2 and Time 1.7 give halfHours 3, so the count is 3 + max(2, 3) = 6, capped
        // at the length of gameScenes.
        int maxGames = Mathf.Min(games.gameScenes.Length, 3 + Mathf.Max(wins, halfHours));
        while (true)
        {
            yield return new WaitForSeconds(30);


            wins = Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.Wins));
            halfHours = Mathf.FloorToInt(Settings.CheckSetting(Settings.Setting.Time) * 2);
            int newMaxGames = Mathf.Min(games.gameScenes.Length, 3 + Mathf.Max(wins, halfHours));

            if (newMaxGames > maxGames)
            {
                maxGames = newMaxGames;
                // The text's original contents serve as the format string and receive the scene at
                // the new highest unlocked index; if the count jumps by more than one, only that
                // last scene is named.
                text.text = string.Format(baseText, games.gameScenes[maxGames - 1]);

                text.gameObject.SetActive(true);
                if (OnUnlockAudio != null)
                {
                    OnUnlockAudio(text.text);
                }
                yield return new WaitForSeconds(5);
                text.gameObject.SetActive(false);

                // The effect fires after the text hides, not when it appears.
                if (OnUnlockFX != null)
                {
                    OnUnlockFX();
                }
            }
        }
    } // Start
} // GameUnlockDisplay
