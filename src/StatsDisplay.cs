/*
 * On Start, fills the text component's own content as a format string. The arguments are wins,
 * losses, time to two decimals, and an "s" suffix for wins and for losses unless the count is
 * exactly 1.
 */
using UnityEngine;
using TMPro;

public class StatsDisplay : MonoBehaviour
{
    [SerializeField]
    private TMP_Text display;

    void Start()
    {
        display = GetComponent<TMP_Text>();
        int wins = Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.Wins));
        // Losses are games minus wins; for example, 4 games and 1 win give 3 losses, formatted
        // with suffixes "" and "s".
        int loss = Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.Games)) - wins;
        float time = Settings.CheckSetting(Settings.Setting.Time);
        display.text = string.Format(display.text, wins, loss, time.ToString("0.00"), wins != 1 ? "s" : "", loss != 1 ? "s" : "");
    }
}
