/*
 * Drives scene flow, pausing and the cursor in response to Navigator's static events. Title and
 * minigame transitions start only while cr_nav is null, and each one clears it when done, so a
 * request that arrives mid-transition is dropped rather than queued. Minigames load additively on
 * top of the current table scene, which stays loaded and becomes active again when the game
 * closes. Pausing sets Time.timeScale, the help dialog and the info box. The cursor hides when a
 * PaddleControl enables and returns when the last one disables or the game pauses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class Navigation : MonoBehaviour
{
    private CGACamera CGACam;
    /// <summary>
    /// The first Navigate keeps the scene that is active at startup; later calls fade out and
    /// unload the active scene first.
    /// </summary>
    private bool initialNavigationComplete = false;
    private Coroutine cr_nav = null;

    [SerializeField]
    private string titleScene;
    [SerializeField]
    private MiniGames games;

    [SerializeField]
    private HelpBox HelpDialog;

    [SerializeField]
    TMP_Text InfoBox;

    KeyCommands keyCommands;
    Coroutine msgCr = null;
    bool Paused = false;
    /// <summary>
    /// True while a modal scene is open; DoModal waits for it to turn false, and pause toggles are
    /// ignored meanwhile.
    /// </summary>
    bool modal = false;

    /// <summary>
    /// Name of the scene that was active when a minigame started; CloseGame makes it active again.
    /// </summary>
    string tableScene;
    List<PaddleControl> paddles = new List<PaddleControl>();

    /// <summary>
    /// Set before the Quote scene loads and cleared by Quote.OnComplete; the loading coroutines
    /// wait on it.
    /// </summary>
    bool quoteScreen = false;

    public static event Navigator.NotifyHandler OnGameStart;
    public static event Navigator.NotifyHandler OnGameEnd;
    public static event Quote.QuoteScreenGo OnQuoteGo;
    public static event Audio.TTSRequestHandler OnTTS;

    private void Awake()
    {
        CGACam = Camera.main.GetComponent<CGACamera>();
        paddles = new List<PaddleControl>();
        keyCommands = GetComponent<KeyCommands>();
    }

    private void OnEnable()
    {
        Navigator.OnNavigate += OnNavigate;
        Navigator.OnMessage += Navigator_OnMessage;
        Navigator.OnGame += Navigator_OnGame;
        Navigator.OnGameEnd += Navigator_OnGameEnd;
        Navigator.OnModal += Navigator_OnModal;
        Navigator.OnModalClose += Navigator_OnModalClose;
        Navigator.OnPause += Navigator_OnPause;

        SteamHandler.OnPaused += SteamHandler_OnPaused;

        PaddleControl.OnEnabled += PaddleControl_OnEnabled;
        PaddleControl.OnDisabled += PaddleControl_OnDisabled;

        Quote.OnComplete += Quote_OnComplete;

        KeyCommands.OnModeChange += KeyCommands_OnModeChange;
    }

    private void Quote_OnComplete()
    {
        quoteScreen = false;
    }

    private void Navigator_OnPause()
    {
        if(!modal)    
            handlePause(!Paused);
    }

    private void PaddleControl_OnEnabled(PaddleControl pc)
    {
        paddles.Add(pc);
        HideCursor();
    }

    private void PaddleControl_OnDisabled(PaddleControl pc)
    {
        paddles.Remove(pc);
        if(paddles.Count == 0)
        {
            ShowCursor();
        }
    }

    private void HideCursor()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void ShowCursor()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    private void Navigator_OnModal(string scene)
    {
        if(!modal)
        {
            modal = true;
            StartCoroutine(DoModal(scene));
        }
    }

    private void Navigator_OnModalClose()
    {
        modal = false;
    }

    private void Navigator_OnGame()
    {
        modal = false;
        List<string> sceneList = new List<string>();
        // Example: 1 win and 1.6 hours played give halfHours 3, so 3 + 3 = 6 scenes are eligible,
        // capped by the list length.
        int wins = Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.Wins));
        int halfHours = Mathf.FloorToInt(Settings.CheckSetting(Settings.Setting.Time)*2);
        int maxGames = Mathf.Min(games.gameScenes.Length, 3 + Mathf.Max(wins, halfHours));
        for (int i = 0; i<maxGames;i++)
        {
            // A set bit i in the mask excludes scene i; with a mask of 5, the first and third
            // scenes are skipped.
            if ((Mathf.RoundToInt(Settings.CheckSetting(Settings.Setting.MinigameMask)) >> i & 1) == 0)
            {
                sceneList.Add(games.gameScenes[i]);
            }
        }
        if (sceneList.Count > 0)
        {
            string nextScene = sceneList[Random.Range(0, sceneList.Count)];
            // A pick made during another transition is discarded.
            if(cr_nav == null)
            {
                cr_nav = StartCoroutine(PlayGame(nextScene));
            }
        }
        else
        {
            // When every eligible scene is masked out, no game runs and listeners are told at once
            // that it ended.
            if (OnGameEnd != null)
                OnGameEnd.Invoke();
        }
    }

    private void Navigator_OnGameEnd()
    {
        if (cr_nav == null)
            cr_nav = StartCoroutine(CloseGame());
    }

    private void Navigator_OnMessage(string s)
    {
        showMessage(s);
    }

    private void OnDisable()
    {
        Navigator.OnNavigate -= OnNavigate;
        Navigator.OnMessage -= Navigator_OnMessage;
        Navigator.OnGame -= Navigator_OnGame;
        Navigator.OnGameEnd -= Navigator_OnGameEnd;
        Navigator.OnModal -= Navigator_OnModal;
        Navigator.OnModalClose -= Navigator_OnModalClose;
        Navigator.OnPause -= Navigator_OnPause;

        SteamHandler.OnPaused -= SteamHandler_OnPaused;

        PaddleControl.OnEnabled -= PaddleControl_OnEnabled;
        PaddleControl.OnDisabled -= PaddleControl_OnDisabled;

        Quote.OnComplete -= Quote_OnComplete;

        KeyCommands.OnModeChange -= KeyCommands_OnModeChange;
    }

    private void KeyCommands_OnModeChange()
    {
        HelpDialog.SetOptions(keyCommands.GetOptions());
    }

    private IEnumerator Start()
    {
        CGACam.UnityCamera.clearFlags = CameraClearFlags.Skybox;
        yield return null;
        // A false FirstTime setting sends the player to the Setup scene in single mode, replacing
        // everything that is loaded.
        if (!Settings.CheckSettingBool(Settings.Setting.FirstTime))
        {
            AsyncOperation ao = SceneManager.LoadSceneAsync("Setup");
            while (!ao.isDone)
                yield return null;
        }
        else
        {
            HelpDialog.SetOptions(keyCommands.GetOptions());
            quoteScreen = true;
            AsyncOperation ao = SceneManager.LoadSceneAsync("Quote", LoadSceneMode.Additive);
            while (!ao.isDone)
                yield return null;

            if (OnQuoteGo != null)
                OnQuoteGo.Invoke(string.Empty, string.Empty, 1f);

            yield return StartCoroutine(FadeIn(CameraClearFlags.SolidColor));
            while (quoteScreen)
            {
                yield return null;
            }
            yield return StartCoroutine(FadeOut());
            ao = SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("Quote"), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
            while (!ao.isDone)
                yield return null;

            // Greets the player by name only after more than two recorded games.
            if (Settings.CheckSetting(Settings.Setting.Games) > 2f)
            {
                if (OnTTS != null)
                    OnTTS.Invoke(string.Format("Welcome back {0}", Settings.CheckString(Settings.StringSetting.PlayerName)));
            }

            if (cr_nav == null)
                cr_nav = StartCoroutine(Navigate(titleScene, true));
        }
    }

    IEnumerator FadeOut()
    {
        if(Settings.CheckSettingBool(Settings.Setting.Flashing))
        {
            CGACam.UnityCamera.clearFlags = CameraClearFlags.SolidColor;
        }
        // t shrinks from 0.5 by 0.75 per scaled second, which takes about two thirds of a second
        // at normal speed. With Flashing on, the resolution jitters with a random sign and a
        // shrinking size.
        for (float t = 0.5f;t>0f;t -= (Time.deltaTime*0.75f))
        {
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                CGACam.rezAdjust.x = (t - (Random.value * 0.25f)) * (Random.value > 0.5 ? 1 : -1);
                CGACam.rezAdjust.y = (t - (Random.value * 0.25f)) * (Random.value > 0.5 ? 1 : -1);
            }
            yield return null;
        }
        // Ends almost fully collapsed; FadeIn restores the value to 1.
        CGACam.rezAdjust.x = 0.001f;
        CGACam.rezAdjust.y = 0.001f;
    }

    IEnumerator FadeIn(CameraClearFlags clearFlags)
    {
        for (float t = 0f; t < 0.5f; t += (Time.deltaTime * 0.75f))
        {
            if (Settings.CheckSettingBool(Settings.Setting.Flashing))
            {
                CGACam.rezAdjust.x = (t - (Random.value * 0.25f)) * (Random.value > 0.5 ? 1 : -1);
                CGACam.rezAdjust.y = (t - (Random.value * 0.25f)) * (Random.value > 0.5 ? 1 : -1);
            }
            yield return null;
        }
        CGACam.rezAdjust.x = 1f;
        CGACam.rezAdjust.y = 1f;

        CGACam.UnityCamera.clearFlags = clearFlags;
    }

    private void OnNavigate(string nextScene)
    {
        // Options are saved on every navigation request, even one that is dropped because a
        // transition is running.
        Settings.SaveOptions();

        modal = false;

        if (cr_nav == null)
            cr_nav = StartCoroutine(Navigate(nextScene, true));
    }

    IEnumerator DoModal(string scene)
    {
        // Pauses without the resume prompt; the help dialog still shows.
        handlePause(true, true);
        AsyncOperation ao = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        while (!ao.isDone)
            yield return null;
        // Ends when OnModalClose, OnGame or OnNavigate clears the flag.
        while (modal)
            yield return null;
        ao = SceneManager.UnloadSceneAsync(scene, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        while(!ao.isDone)
            yield return null;
        
        for(int i = 0; i < paddles.Count; i++)
        {
            paddles[i].gameObject.SetActive(true);
        }
        handlePause(false, true);
    }


    IEnumerator Navigate(string NextScene, bool Additive)
    {
        // Unpausing first restores timeScale, which the fades need because they step by scaled
        // deltaTime.
        handlePause(false);
        // A minigame that is still loaded is closed without fades before the table scene itself is
        // replaced.
        if (gameScene.Length > 0)
        {
            yield return CloseGame(false);
        }

        if (initialNavigationComplete)
        {
            yield return StartCoroutine(FadeOut());
            AsyncOperation ao = SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene(), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
            while (!ao.isDone)
                yield return null;
        }

        // Both callers pass true, so the new scene is added instead of replacing every loaded
        // scene.
        AsyncOperation ao1 = SceneManager.LoadSceneAsync(NextScene, Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        while (!ao1.isDone)
            yield return null;

        // Made active so that a later unload of the active scene removes this one.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(NextScene));
            
        print(NextScene);
        // The GamePlay scene gets a still camera; every other scene gets a random shift speed
        // between 1 and 3.
        switch (NextScene)
        {
            case "GamePlay":
                {
                    CGACam.ShiftSpeed = 0f;
                    break;
                }
            default:
                {
                    CGACam.ShiftSpeed = Random.Range(1f, 3f);
                    break;
                }
        }
        yield return StartCoroutine(FadeIn(CameraClearFlags.Skybox));
        initialNavigationComplete = true;
        cr_nav = null;
    }

    string gameScene = string.Empty;
    IEnumerator PlayGame(string NextScene)
    {
        gameScene = NextScene;
        // Recorded before the minigame becomes active so that CloseGame can return to it.
        tableScene = SceneManager.GetActiveScene().name;
        yield return StartCoroutine(FadeOut());

        if(OnGameStart!=null)
            OnGameStart.Invoke();

        quoteScreen = true;
        AsyncOperation ao = SceneManager.LoadSceneAsync("Quote", LoadSceneMode.Additive);
        while (!ao.isDone)
            yield return null;

        // Hidden here whatever the paddle count; handlePause or a paddle change sets it again.
        Cursor.visible = false;
        if (OnQuoteGo != null)
            OnQuoteGo.Invoke("Let's play", NextScene, 2f);

        yield return StartCoroutine(FadeIn(CameraClearFlags.SolidColor));

        while(quoteScreen)
        {
            yield return null;
        }
        yield return StartCoroutine(FadeOut());
        ao = SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("Quote"), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        while (!ao.isDone)
            yield return null;


        // Loaded additively so that the table scene stays loaded underneath.
        ao = SceneManager.LoadSceneAsync(NextScene, LoadSceneMode.Additive);
        while (!ao.isDone)
            yield return null;

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(NextScene));
            print(GetComponentInChildren<Minigame>());

        yield return StartCoroutine(FadeIn(CameraClearFlags.Skybox));
        cr_nav = null;
    }

    IEnumerator CloseGame(bool fades = true)
    {
        // Cleared first so that Navigate no longer sees a running minigame.
        gameScene = string.Empty;

        if (fades)
            yield return StartCoroutine(FadeOut());

        if(OnGameEnd!=null)
            OnGameEnd.Invoke();
        // Unloads whichever scene is active, which PlayGame set to the minigame.
        AsyncOperation ao = SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene(), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        while (!ao.isDone)
            yield return null;

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(tableScene));
        // A close without fades runs inside Navigate, which clears cr_nav when it ends.
        if (fades)
        {
            yield return StartCoroutine(FadeIn(CameraClearFlags.Skybox));
            cr_nav = null;
        }
    }

    private void showMessage(string msg)
    {
        if(msgCr!=null)
        {
            StopCoroutine(msgCr);
        }
        msgCr = StartCoroutine(setMessage(msg));
    }

    /// <summary>
    /// Waits in real time so the message still clears while timeScale is 0; if the game is paused
    /// by then, the resume prompt replaces the message.
    /// </summary>
    private IEnumerator setMessage(string msg)
    {
        InfoBox.gameObject.SetActive(true);
        InfoBox.SetText(msg);
        yield return new WaitForSecondsRealtime(1f);
        if(Paused)
        {
            InfoBox.SetText("press f1 to resume");
        }
        else
        {
            InfoBox.gameObject.SetActive(false);
        }
        msgCr = null;
    }

    /// <summary>
    /// With supressMessage true, the info box is shown with whatever text it last held instead of
    /// the resume prompt.
    /// </summary>
    private void handlePause(bool paused, bool supressMessage = false)
    {
        Paused = paused;
        HelpDialog.gameObject.SetActive(Paused);

        if (Paused)
        {
            ShowCursor();
            // A zero timeScale freezes scaled waits and fades until the game is unpaused.
            Time.timeScale = 0f;
            if (msgCr != null)
                StopCoroutine(msgCr);

            InfoBox.gameObject.SetActive(true);
            if(!supressMessage)
                InfoBox.SetText("press f1 to resume");
        }
        else
        {
            Time.timeScale = 1f;
            if (msgCr != null)
                StopCoroutine(msgCr);

            InfoBox.gameObject.SetActive(false);

            // The cursor is hidden again only while paddles are in use.
            if(paddles.Count > 0)
            {
                HideCursor();
            }
        }
    }

    /// <summary>
    /// Pauses reported by SteamHandler skip the resume prompt.
    /// </summary>
    private void SteamHandler_OnPaused(bool paused)
    {
        handlePause(paused, true);
    }

}
