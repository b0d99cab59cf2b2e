/*
 * Waits on the title or credits screen for a key, then navigates. Start polls input each frame
 * until Fire1, Space or Escape is seen, hides the pong ball and picks the next screen. Each pong
 * ball bounce is passed on as an OnRequsetFlash request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
    [SerializeField] private bool credits;
    [SerializeField] private int PostCreditsScene;
    [SerializeField] private PongBall ball;
    public delegate void TestAudioHandler();
    public static event TestAudioHandler onTestAudio;
    private List<Resolution> rez;
    private int rezIdx;
    private Coroutine crEffect;
    private Coroutine crFadeUp;
    public static event ArenaEffects.FlashRequestHandler OnRequsetFlash;
    private Navigator navigator;

    private void Awake()
    {
        navigator = GetComponent<Navigator>();
    }

    IEnumerator Start()
    {
        bool play = false;
        bool exit = false;
        bool viewCredits = false;
        // Fire1 and Space are ignored while Time.timeScale is 0, but Escape is not.
        while (!play && !exit && !viewCredits)
        {
            exit = Input.GetKeyUp(KeyCode.Escape);
            play = Input.GetButtonDown("Fire1") && Time.timeScale > 0;
            viewCredits = Input.GetKeyUp(KeyCode.Space) && Time.timeScale > 0;
            yield return null;
        }

        if (ball)
        {
            ball.gameObject.SetActive(false);
        }
        if (crEffect != null)
        {
            StopCoroutine(crEffect);
        }

        // When credits is set, any of the three inputs returns to Title.
        if (credits)
        {
            navigator.Navigate("Title");
        }
        else
        {
            // If several inputs come on the same frame, play wins over credits and credits wins
            // over exit.
            if (play)
            {
               navigator.Navigate("GamePlay");
            }
            else if (viewCredits)
            {
                // The leaderboard replaces the credits only when SteamManager is initialized.
                navigator.Navigate(SteamManager.Initialized ? "LeaderBoard" : "Credits");
            }
            else if (exit)
            {
                Application.Quit();
            }
        }
    }

    private void OnEnable()
    {
        PongBall.OnBallBounce += PongBall_OnBallBounce;
    }

    private void OnDisable()
    {
        PongBall.OnBallBounce -= PongBall_OnBallBounce;
    }

    private void PongBall_OnBallBounce()
    {
        if (OnRequsetFlash != null)
        {
            OnRequsetFlash();
        }
    }
}
