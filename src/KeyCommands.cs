/*
 * Turns key releases into settings changes, scene navigation and minigame toggles, in one of two
 * modes held in level. At the top level each pressed KeyCommand runs its first matching branch:
 * palette cycling, entering game mode, the sound and music cycle, a boolean toggle, or a scene
 * load through Navigator or SceneManager. Held arrow keys tune cursor speed. In game mode F1
 * returns to the top level and F2 to F12 flip bits in MinigameMask, limited by wins and play time.
 * Changes are saved through Settings.SaveOptions, and GetOptions builds help lines for whichever
 * mode is active.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// One key binding. TopLevelUpdate picks its action by the first match in this order: the special
/// Setting values, any other non-Null Setting as an ON/OFF toggle, then the first non-empty Scene,
/// SceneModal or SceneTopLevel. Description feeds the help list, and Message prefixes the toggle
/// message.
/// </summary>
[Serializable]
public class KeyCommand
{
    public KeyCode Key;
    public Settings.Setting Setting;
    public string Scene = string.Empty;
    public string SceneModal = string.Empty;
    public string SceneTopLevel = string.Empty;
    public string Description = string.Empty;
    public string Message = string.Empty;
}

public class KeyCommands : MonoBehaviour
{
    public delegate void ModeChangeEvent ();

    /// <summary>
    /// Static, so any listener hears mode switches and minigame mask changes from this component.
    /// </summary>
    public static event ModeChangeEvent OnModeChange;
    [SerializeField]
    private MiniGames games;

    private Navigator navigator;
    private CGACamera CGACam;

    public KeyCommand[] commands;

    /// <summary>
    /// 0 is the top level with the configured commands; 1 is the minigame list driven by function
    /// keys.
    /// </summary>
    private int level = 0;
    void Awake ()
    {
        navigator = GetComponent<Navigator> ();
        // Needs a Navigator on this object and a CGACamera on the main camera before Update runs.
        CGACam = Camera.main.GetComponent<CGACamera> ();
    }
    void Update ()
    {
        // In game mode the top-level bindings, pause keys and arrow keys are all skipped.
        if (level == 1)
        {
            GameLevelUpdate ();
            return;
        }
        TopLevelUpdate ();

    }

    private void GameLevelUpdate ()
    {
        if (Input.GetKeyUp (KeyCode.F1))
        {
            level = 0;
            if (OnModeChange != null)
                OnModeChange ();

        }
        // F2 to F12 map to game indices 0 to 10, matching the labels GetGamesOptions prints.
        if (Input.GetKeyUp (KeyCode.F2)) ToggleGame (0);
        if (Input.GetKeyUp (KeyCode.F3)) ToggleGame (1);
        if (Input.GetKeyUp (KeyCode.F4)) ToggleGame (2);
        if (Input.GetKeyUp (KeyCode.F5)) ToggleGame (3);
        if (Input.GetKeyUp (KeyCode.F6)) ToggleGame (4);
        if (Input.GetKeyUp (KeyCode.F7)) ToggleGame (5);
        if (Input.GetKeyUp (KeyCode.F8)) ToggleGame (6);
        if (Input.GetKeyUp (KeyCode.F9)) ToggleGame (7);
        if (Input.GetKeyUp (KeyCode.F10)) ToggleGame (8);
        if (Input.GetKeyUp (KeyCode.F11)) ToggleGame (9);
        if (Input.GetKeyUp (KeyCode.F12)) ToggleGame (10);

    }

    /// <summary>
    /// A set bit in MinigameMask means the game is off, as CheckGameBit shows. Only unlocked games
    /// can be toggled. Example: 2 wins and 1.6 hours gives halfHours = 3, so the limit is min(scene
    /// count, 3 + 3) = 6 games.
    /// </summary>
    private void ToggleGame (int v)
    {
        int wins = Mathf.RoundToInt (Settings.CheckSetting (Settings.Setting.Wins));
        int halfHours = Mathf.FloorToInt (Settings.CheckSetting (Settings.Setting.Time) * 2.0f);
        int maxGames = Mathf.Min (games.gameScenes.Length, 3 + Mathf.Max (wins, halfHours));

        if (v < maxGames)
        {
            // XOR flips only bit v of the stored mask; for example, mask 5 (binary 101) with v = 1
            // becomes 7 (binary 111), turning game 1 off.
            Settings.SetSetting (
                Settings.Setting.MinigameMask,
                Mathf.RoundToInt (Settings.CheckSetting (Settings.Setting.MinigameMask)) ^ (1 << v));

            Settings.SaveOptions ();
            if (OnModeChange != null)
                OnModeChange ();
        }

    }

    private void TopLevelUpdate ()
    {
        // Escape calls Pause only while time runs (timeScale above zero), but F1 calls it in any
        // state.
        if (Input.GetKeyUp (KeyCode.F1) || (Input.GetKeyUp (KeyCode.Escape) && Time.timeScale > 0))
            navigator.Pause ();

        // perform actions for each command
        for (int i = 0; i < commands.Length; i++)
        {
            if (Input.GetKeyUp (commands[i].Key))
            {
                if (commands[i].Setting == Settings.Setting.Pallette)
                {
                    // Cycles the palette with wrap-around: with a stored value of 3 and
                    // PalletteCount 4, (3 + 1) % 4 gives 0.
                    int index = Mathf.FloorToInt (Settings.CheckSetting (Settings.Setting.Pallette) + 1) %
                        CGACamera.PalletteCount;
                    Settings.SetSetting (
                        Settings.Setting.Pallette, index);
                    Settings.SaveOptions ();
                    navigator.Message (CGACam.SetPallette (index).PalletteName);
                }
                else if (commands[i].Setting == Settings.Setting.MinigameMask)
                {
                    // Enters game mode and calls Pause only if time is still running.
                    level = 1;
                    if (Time.timeScale > 0)
                        navigator.Pause ();

                    if (OnModeChange != null)
                        OnModeChange ();

                }
                else if (commands[i].Setting == Settings.Setting.Sound)
                {
                    // Steps (sound, music) through four states: both on, both off, sound only,
                    // music only, then back to both on.
                    if (Settings.CheckSettingBool (Settings.Setting.Sound) &&
                        Settings.CheckSettingBool (Settings.Setting.Music))
                    {
                        Settings.SetSetting (Settings.Setting.Sound, false);
                        Settings.SetSetting (Settings.Setting.Music, false);
                        Settings.SaveOptions ();
                    }
                    else if (!Settings.CheckSettingBool (Settings.Setting.Sound) &&
                        !Settings.CheckSettingBool (Settings.Setting.Music))
                    {
                        Settings.SetSetting (Settings.Setting.Sound, true);
                        Settings.SetSetting (Settings.Setting.Music, false);
                        Settings.SaveOptions ();
                    }
                    else if (Settings.CheckSettingBool (Settings.Setting.Sound) &&
                        !Settings.CheckSettingBool (Settings.Setting.Music))
                    {
                        Settings.SetSetting (Settings.Setting.Sound, false);
                        Settings.SetSetting (Settings.Setting.Music, true);
                        Settings.SaveOptions ();
                    }
                    else
                    {
                        Settings.SetSetting (Settings.Setting.Sound, true);
                        Settings.SetSetting (Settings.Setting.Music, true);
                        Settings.SaveOptions ();
                    }

                    navigator.Message (
                        "SOUNDS " +
                        (Settings.CheckSettingBool (Settings.Setting.Sound) ? "ON" : "OFF") +
                        "\nMUSIC " +
                        (Settings.CheckSettingBool (Settings.Setting.Music) ? "ON" : "OFF"));
                }
                else if (commands[i].Setting != Settings.Setting.Null)
                {
                    // Any other setting is treated as a boolean and flipped, and the message shows
                    // Message followed by its new ON or OFF value.
                    Settings.SetSetting (
                        commands[i].Setting,
                        !Settings.CheckSettingBool (commands[i].Setting));
                    Settings.SaveOptions ();
                    navigator.Message (commands[i].Message + " " +
                        (Settings.CheckSettingBool (commands[i].Setting) ? "ON" : "OFF"));
                }
                else if (commands[i].Scene.Length > 0)
                {
                    navigator.Navigate (commands[i].Scene);
                }
                else if (commands[i].SceneModal.Length > 0)
                {
                    navigator.DisplayModal (commands[i].SceneModal);
                }
                else if (commands[i].SceneTopLevel.Length > 0)
                {
                    // Time.timeScale carries over between scene loads, so it is reset here to keep
                    // the loaded scene from starting frozen.
                    Time.timeScale = 1f;
                    SceneManager.LoadScene (commands[i].SceneTopLevel);
                }
            }

        }

        // Held arrows change the sensitivity by 3 per real second. Unscaled time keeps this
        // working while paused, and holding both arrows roughly cancels out.
        if (Input.GetKey (KeyCode.UpArrow))
        {
            Settings.SetSetting (Settings.Setting.MouseSense,
                Settings.CheckSetting (Settings.Setting.MouseSense) +
                (Time.unscaledDeltaTime * 3f));

            // Shown with one decimal, so 1.27 prints as 1.3.
            navigator.Message ("CURSOR SPEED: " +
                Settings.CheckSetting (Settings.Setting.MouseSense).ToString ("0.0"));
        }

        if (Input.GetKey (KeyCode.DownArrow))
        {
            Settings.SetSetting (Settings.Setting.MouseSense,
                Settings.CheckSetting (Settings.Setting.MouseSense) -
                (Time.unscaledDeltaTime * 3f));

            navigator.Message ("CURSOR SPEED: " +
                Settings.CheckSetting (Settings.Setting.MouseSense).ToString ("0.0"));
        }
    }

    public string[] GetOptions ()
    {
        if (level == 1)
        {
            return GetGamesOptions ();
        }

        List<string> result = new List<string> ();
        // The F1 line is fixed, and each command then adds its KeyCode name and Description, so a
        // binding on KeyCode.M shows as [M].
        result.Add ("[F1] Show/hide this screen");
        for (int i = 0; i < commands.Length; i++)
        {
            result.Add ("[" + commands[i].Key + "] " + commands[i].Description);
        }
        result.Add ("[up/ down]  set cursor speed");
        return result.ToArray ();
    }

    private string[] GetGamesOptions ()
    {
        List<string> result = new List<string> ();
        int wins = Mathf.RoundToInt (Settings.CheckSetting (Settings.Setting.Wins));
        int halfHours = Mathf.FloorToInt (Settings.CheckSetting (Settings.Setting.Time) * 2.0f);
        // Uses the same limit as ToggleGame, so only games that can be toggled are listed.
        int maxGames = Mathf.Min (games.gameScenes.Length, 3 + Mathf.Max (wins, halfHours));
        for (int i = 0; i < maxGames; i++)
        {
            result.Add ("[F" + (i + 2) + "] " + games.gameScenes[i] + CheckGameBit (i));
        }
        result.Add ("\n[f1]  GO BACK");
        return result.ToArray ();

    }
    private string CheckGameBit (int i)
    {
        // Shifts the mask right by i and tests the lowest bit: for mask 6 (binary 110), i = 1
        // gives OFF and i = 0 gives ON.
        if ((Mathf.RoundToInt (Settings.CheckSetting (Settings.Setting.MinigameMask)) >> i & 1) != 0)
        {
            return " ( OFF )";
        }
        else
        {
            return " (  ON )";
        }
    }
}
