/*
 * Shows subtitles for RobotTTS speech. A start event replaces the text only if its priority number
 * is equal to or lower than the current one, and any end event clears the text and resets the
 * priority.
 */
using UnityEngine;
using TMPro;

public class CaptionText : MonoBehaviour
{
    TMP_Text t;
    int priority;
    private void Awake()
    {
        t = GetComponent<TMP_Text>();
        // int.MaxValue means nothing is shown, so the first caption is always accepted.
        priority = int.MaxValue;

        t.text = "";
    }
    private void OnEnable()
    {
        RobotTTS.onGlobalSpeakStart += RobotTTS_onGlobalSpeakStart;
        RobotTTS.onGlobalSpeakEnd += RobotTTS_onGlobalSpeakEnd;
    }

    private void OnDisable()
    {
        RobotTTS.onGlobalSpeakStart -= RobotTTS_onGlobalSpeakStart;
        RobotTTS.onGlobalSpeakEnd -= RobotTTS_onGlobalSpeakEnd;
    }

    private void RobotTTS_onGlobalSpeakStart(int p, string text)
    {
        if (priority >= p)
        {
            priority = p;
            t.text = text;
        }
    }

    private void RobotTTS_onGlobalSpeakEnd()
    {
        priority = int.MaxValue;
        t.text = "";
    }
}
