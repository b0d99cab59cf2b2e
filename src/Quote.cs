/*
 * Shows a two-line quote with timed fades whenever Navigation raises OnQuoteGo, then raises
 * OnComplete. The handler uses the supplied lines or a random stored entry, and the coroutine
 * drives both text colours frame by frame. While the Flashing setting is on, it also changes the
 * main camera's CGACamera shift speed and jitter, and puts the shift speed back at the end.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class Quote : MonoBehaviour
{
    public delegate void QuoteScreenGo(string quote0, string quote1, float speed);
    public delegate void QuoteScreenComplete();
    public static event QuoteScreenComplete OnComplete;

    [SerializeField] string[] quotes;
    [SerializeField] TMP_Text[] display;


    private void OnEnable()
    {
        Navigation.OnQuoteGo += Navigation_OnQuoteGo;
    }
    private void OnDisable()
    {
        Navigation.OnQuoteGo -= Navigation_OnQuoteGo;
    }


    private void Navigation_OnQuoteGo(string quote0, string quote1, float speed)
    {
        // Supplied text wins if either line is non-empty; otherwise a stored entry is split at '|'
        // and shown at speed 1, so each entry needs a '|'.
        if (quote0.Length > 0 || quote1.Length > 0)
        {
            StartCoroutine(Go(quote0, quote1, speed));
            return;
        }
        string[] aq = quotes[Random.Range(0, quotes.Length)].Split('|');
        StartCoroutine(Go(aq[0], aq[1], 1));
        return;
    }

    IEnumerator Go(string quote0, string quote1, float speed)
    {
        CGACamera CGACam = Camera.main.GetComponent<CGACamera>();
        CGACam.SetBackground(0);
        yield return null;
        // Kept so the original value is restored after both fades.
        float ShiftSpeed = CGACam.ShiftSpeed;
        if (Settings.CheckSettingBool(Settings.Setting.Flashing))
        {
            CGACam.ShiftSpeed = 20f;
        }
        display[0].text = quote0;
        display[1].text = quote1;

        float duration = 3.0f;
        float t = 0f;

        while (t < duration)
        {
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                CGACam.rezAdjust = Random.insideUnitCircle;
            }
            display[0].color = Color.HSVToRGB(0.5f, 1f, Mathf.Clamp(t - 0.5f, 0f, 1f));
            display[1].color = Color.HSVToRGB(0.8f, 1f, Mathf.Clamp(t - 1.25f, 0f, 1f));

            yield return null;
            t += Time.deltaTime * speed;
        }
        
        duration = 2.0f;
        t = 0f;

        while (t < duration)
        {
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                CGACam.rezAdjust = Random.insideUnitCircle;
            }
            display[0].color = Color.HSVToRGB(0.5f, 1f, 1f-Mathf.Clamp(t - 1, 0f, 1f));
            display[1].color = Color.HSVToRGB(0.8f, 1f, 1f-Mathf.Clamp(t - 1.25f, 0f, 1f));

            yield return null;
            t += Time.deltaTime * speed;
        }

        CGACam.ShiftSpeed = ShiftSpeed;
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
