/*
 * Runs first-time setup as a prompt-and-answer loop over the steps array through the ConsoleEmu.
 * Start prompts the step at index step, then waits while the shared waiting flag is true. The
 * input handler or HandleSetting stores the answer, moves step and clears waiting. After the last
 * step, FirstTime is stored, options are saved and the "Main" scene is loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A simple state machine to run first time setup.
/// I am Trying to use this class to parse player input and to store states.
/// </summary>
public class SetUp : MonoBehaviour
{
    private CGACamera cam;
    private ConsoleEmu console;
    private Navigator navigator;

    private int step;
    [SerializeField] private GameObject TestPattern;
    [SerializeField] private SetUpStep[] steps;
    public static event Audio.TTSRequestHandler OnTTS;

    /// <summary>
    /// Prompt and TTSPrompt are format strings whose {0} gets the stored player name. Setting is
    /// only read for steps that reach the default case.
    /// </summary>
    [System.Serializable]
    public class SetUpStep
    {
        public enum SetUpStepCode { NAME, NAME_CONF, SETTING, PALETTE, DONE }
        public SetUpStepCode Code;
        public string Prompt;
        public string TTSPrompt;
        public Settings.Setting Setting;
    }

    private void Awake()
    {
        cam = Camera.main.GetComponent<CGACamera>();
        console = GetComponent<ConsoleEmu>();
        navigator = GetComponent<Navigator>();
    }

    private void OnEnable()
    {
        console.OnInputReceived += Console_OnInputReceived;
        console.OnInputReady += Console_OnInputReady;
    }

    private void Console_OnInputReady(string code)
    {
        // The test pattern shows only while the PALETTE step waits for input, and any answer hides
        // it again.
        TestPattern.SetActive(steps[step].Code == SetUpStep.SetUpStepCode.PALETTE);
        if (OnTTS != null)
        {
            OnTTS(string.Format(steps[step].TTSPrompt, Settings.CheckString(Settings.StringSetting.PlayerName)));
        }
    }

    private void OnDisable()
    {
        console.OnInputReceived -= Console_OnInputReceived;
        console.OnInputReady -= Console_OnInputReady;
    }

    private void Console_OnInputReceived(string code, string v)
    {
        TestPattern.SetActive(false);
        // SETTING has no case of its own, so its answers reach default.
        switch (code)
        {
            case ("NAME"):
                Settings.SetString(Settings.StringSetting.PlayerName, v);
                step++;
                waiting = false;
                break;
            case ("NAME_CONF"):
                // Only an exact first character "Y" or "N" counts. "Yes" advances, while "no" or
                // empty input leaves step unchanged, so Start asks the same step again.
                if (v.Length > 0 && v.Substring(0, 1) == "Y")
                {
                    console.Output("Great!");
                    step++;
                    waiting = false;
                }
                else if (v.Length > 0 && v.Substring(0, 1) == "N")
                {
                    console.Output("Sorry!");
                    // Moves back one entry, so the step before the confirmation is asked again.
                    step--;
                    waiting = false;
                }
                else
                {
                    waiting = false;
                }
                break;
            case ("PALETTE"):
            case ("DONE"):
                step++;
                waiting = false;
                break;
            default:
                // The Setting is read now, before HandleSetting's delays end and step changes.
                StartCoroutine(HandleSetting(steps[step].Setting, v));
                break;
        }
    }

    private IEnumerator HandleSetting(Settings.Setting s, string v)
    {
        if (v.Length > 0 && v.Substring(0, 1) == "Y")
        {
            Settings.SetSetting(s, true);
            // Flashing is read after the new value is stored, so answering "Y" to the Flashing
            // step itself already plays the glitch.
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                yield return Glitch();
            }
            console.Output("Got it!");
            yield return new WaitForSeconds(0.33333f);
            step++;
            waiting = false;
        }
        else if (v.Length > 0 && v.Substring(0, 1) == "N")
        {
            Settings.SetSetting(s, false);
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                yield return Glitch();
            }
            console.Output("No problem!");
            yield return new WaitForSeconds(0.33333f);
            step++;
            waiting = false;
        }
        else
        {
            waiting = false;
        }
        yield return null;
    }

    private IEnumerator Start()
    {
        yield return null;
        console.Output("Welcome to the Super Radical Solitare First Time Setup!");
        while (step < steps.Length)
        {
            // Prompt returns true here because the loop condition already holds.
            waiting = Prompt();
            while (waiting)
            {
                yield return null;
            }
        }
        Settings.SetSetting(Settings.Setting.FirstTime, true);
        Settings.SaveOptions();
        AsyncOperation ao = SceneManager.LoadSceneAsync("Main");
        while (!ao.isDone)
        {
            yield return null;
        }
    }

    private bool Prompt()
    {
        if (step < steps.Length)
        {
            console.Output(string.Format(steps[step].Prompt, Settings.CheckString(Settings.StringSetting.PlayerName)));
            console.RequestInput(steps[step].Code.ToString());
            return true;
        }
        return false;
    }

    /// <summary>
    /// For about two thirds of a second the camera stops clearing and ShiftSpeed is 40. While
    /// Flashing is on, rezAdjust also jumps to a random point in the unit circle each frame.
    /// Afterwards all three values are reset.
    /// </summary>
    private IEnumerator Glitch()
    {
        cam.UnityCamera.clearFlags = CameraClearFlags.Nothing;
        cam.ShiftSpeed = 40;
        float t = 0;
        float duration = 0.66667f;
        while (t < duration)
        {
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                cam.rezAdjust = Random.insideUnitCircle;
            }
            yield return null;
            t += Time.deltaTime;
        }
        cam.UnityCamera.clearFlags = CameraClearFlags.SolidColor;
        cam.rezAdjust = Vector2.one;
        cam.ShiftSpeed = 0;
    }

    /// <summary>
    /// Start's wait loop ends only when an answer handler sets this false.
    /// </summary>
    private bool waiting;
}
