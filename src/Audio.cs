/*
 * Plays every sound in the game. Static events from the game objects are routed to a small set of
 * clips and to a RobotTTS voice. The AudioSource children found in Awake form a pool: entry 0 is
 * kept for background music, which starts on a win and fades out on navigation, and the remaining
 * entries are used in turn for one-shot effects. Several different events share one handler, so
 * they make the same sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Audio : MonoBehaviour
{
    [SerializeField]
    private AudioClip brickBreak;
    [SerializeField]
    private AudioClip multiball;
    [SerializeField]
    private AudioClip ballBounce;
    [SerializeField]
    private AudioClip paddleBounce;
    [SerializeField]
    private AudioClip[] cardPickUp;
    [SerializeField]
    private AudioClip cardPlace;
    [SerializeField]
    private AudioClip cardPlaceFail;
    [SerializeField]
    private AudioClip[] cardFlip;
    [SerializeField]
    private AudioClip[] cardReturn;
    [SerializeField]
    private AudioClip getRad;
    [SerializeField]
    private AudioClip getUnrad;
    [SerializeField]
    private AudioClip mechWhirr;
    [SerializeField]
    private RobotTTS tts;

    /// <summary>
    /// Entry 0 is the music channel; playClip never uses it.
    /// </summary>
    private AudioSource[] ch;
    /// <summary>
    /// Starts at 1 so that effects never take the music channel.
    /// </summary>
    private int nextChannel = 1;

    private void Awake()
    {
        // The order of this array decides which source becomes the music channel at index 0.
        ch = GetComponentsInChildren<AudioSource>();
    }

    private void OnEnable()
    {
        // Each subscription here is undone in OnDisable; keep the two lists matched whenever a
        // handler is added.
        Brick.OnBreak += Brick_OnBreak;
        Brick.OnMultiBalll += Brick_OnMultiBalll;

        PongBall.OnBallBounce += PongBall_OnBallBounce;
        PongBall.OnPaddle += PongBall_OnPaddle;

        CardMouse.OnPickUp += CardMouse_OnPickUp;
        CardMouse.OnPlace += CardMouse_OnPlace;
        CardMouse.OnPlaceFail += CardMouse_OnPlaceFail;

        Table.OnWin += Table_OnWin;

        Navigator.OnNavigate += Navigator_OnNavigate;

        TitleScreen.onTestAudio += PongBall_OnBallBounce;

        CardStack.OnAddStatic += CardStack_OnAdd;

        Card.OnFlip += Card_OnFlip;
        Navigator.OnGame += Navigator_OnGame;
        Navigator.OnGameEnd += Navigator_OnGameEnd;

        Bouncer.OnHit += PongBall_OnBallBounce;
        Spin.OnHit += Spin_OnHit;
        PachinkoBall.OnHit += PongBall_OnBallBounce;
        MinesGame.OnBlowUp += Brick_OnBreak;
        BaseballBat.OnBreak += Brick_OnBreak;
        BaseballStrike.onHit += PongBall_OnPaddle;
        MatchGame.OnRequsetFlash += PongBall_OnPaddle;

        Navigation.OnQuoteGo += Navigation_OnQuoteGo;
        ClawMech.OnMove += ClawMech_OnMove;
        ClawMech.OnMotor += PongBall_OnPaddle;
        ClawGameWin.OnWin += SayCard;

        SetUp.OnTTS += OnTTS;
        Navigation.OnTTS += OnTTS;

        Flapper.OnCollide += Flapper_OnCollide;
        Flapper.OnFlap += Flapper_OnFlap;

        BubbleBubble.OnBounce += BubbleBubble_OnBounce;
        BubbleBubble.OnPop += BubbleBubble_OnPop;
        BubbleBubble.OnStop += BubbleBubble_OnStop;
        GameUnlockDisplay.OnUnlockAudio += SayIt;

        FishingRod.OnBobAudio += BubbleBubble_OnBounce;
        FishingRod.OnPullAudio += PongBall_OnPaddle;
        FishingRod.OnUpAudio += Splash;
    }

    private void SayIt(string t)
    {
        // Speaks with a random rate between 0.8 and 1.2, the same as the quote handler.
        tts.Speak(t, Random.Range(0.8f,1.2f), .00f, true);
    }

    private void BubbleBubble_OnStop(BubbleBubble bb)
    {
        playClip(paddleBounce, true);
    }

    private void Splash()
    {
        playClip(brickBreak, true);
    }

    private void BubbleBubble_OnPop(BubbleBubble bb)
    {
        playClip(brickBreak, true);
    }

    private void BubbleBubble_OnBounce()
    {
        playClip(ballBounce, true);
    }

    private void Flapper_OnFlap()
    {
        playClip(cardFlip[0], true);
    }

    private void Flapper_OnCollide(bool pass)
    {
        if(!pass)
            playClip(brickBreak, true);
    }

    private void OnTTS(string t)
    {
        tts.Speak(t, 1f, 0f);
    }

    private void SayCard(Card c)
    {
        // The value switch covers 0 to 12; any other value leaves t empty, so only the suit part
        // is spoken.
        string t = "";
        switch (c.Value)
        {
            case 0: t = "ay-s"; break;
            case 1: t = "t-oo"; break;
            case 2: t = "th-r-ee"; break;
            case 3: t = "f-u-r"; break;
            case 4: t = "f-i-v"; break;
            case 5: t = "s-ih-k-s"; break;
            case 6: t = "s-eh-v-eh-n"; break;
            case 7: t = "ay-t"; break;
            case 8: t = "n-i-n"; break;
            case 9: t = "t-eh-n"; break;
            case 10: t = "j-ah-k"; break;
            case 11: t = "k-w-ee-n"; break;
            case 12: t = "k-ih-n-g"; break;
        }
        // Suit ids 0 to 2 have their own string; every other id goes to the default case.
        switch (c.SuitId)
        {
            case 0: t += "--uh-v--s-p-ay-d-z"; break;
            case 1: t += "--uh-v--h-ae-r-t-z"; break;
            case 2: t += "--uh-v--k-l-u-b-z"; break;
            default: t += "--uh-v--d-i-ah-m-n-d-z"; break;
        }
        // Uses the phoneme entry point, because the text is already written as phonemes rather
        // than words.
        tts.SpeakPh(t, 1f, 0f, true, 1);
    }

    private void ClawMech_OnMove()
    {
        // A narrower pitch range (0.9 to 1.1) than the 0.7 to 1.3 used by shifted clips.
        playClip(mechWhirr, .9f, 1.1f);
    }

    private void Navigation_OnQuoteGo(string quote0, string quote1, float speed)
    {
        tts.Speak(quote0 + " " + quote1, Random.Range(0.8f, 1.2f), .00f, true);     
    }

    private void Spin_OnHit(Vector2 position)
    {
        PongBall_OnPaddle();
    }

    private void Navigator_OnNavigate(string scene)
    {
        // Fades the music out instead of cutting it off.
        stopBgm();
    }
    
    private void OnDisable()
    {
        Brick.OnBreak -= Brick_OnBreak;
        Brick.OnMultiBalll -= Brick_OnMultiBalll;
        PongBall.OnBallBounce -= PongBall_OnBallBounce;
        PongBall.OnPaddle -= PongBall_OnPaddle;

        CardMouse.OnPickUp -= CardMouse_OnPickUp;
        CardMouse.OnPlace -= CardMouse_OnPlace;
        CardMouse.OnPlaceFail -= CardMouse_OnPlaceFail;

        Table.OnWin -= Table_OnWin;

        Navigator.OnNavigate -= Navigator_OnNavigate;

        TitleScreen.onTestAudio -= PongBall_OnBallBounce;

        CardStack.OnAddStatic -= CardStack_OnAdd;

        Card.OnFlip -= Card_OnFlip;
        Navigator.OnGame -= Navigator_OnGame;
        Navigator.OnGameEnd -= Navigator_OnGameEnd;

        Bouncer.OnHit -= PongBall_OnBallBounce;
        Spin.OnHit -= Spin_OnHit;
        PachinkoBall.OnHit -= PongBall_OnBallBounce;
        MinesGame.OnBlowUp -= Brick_OnBreak;
        BaseballBat.OnBreak -= Brick_OnBreak;
        BaseballStrike.onHit -= PongBall_OnPaddle;
        MatchGame.OnRequsetFlash -= PongBall_OnPaddle;

        Navigation.OnQuoteGo -= Navigation_OnQuoteGo;
        ClawMech.OnMove -= ClawMech_OnMove;
        ClawMech.OnMotor -= PongBall_OnPaddle;
        ClawGameWin.OnWin -= SayCard;

        SetUp.OnTTS -= OnTTS;
        Navigation.OnTTS -= OnTTS;

        Flapper.OnCollide -= Flapper_OnCollide;
        Flapper.OnFlap -= Flapper_OnFlap;

        BubbleBubble.OnBounce -= BubbleBubble_OnBounce;
        BubbleBubble.OnPop -= BubbleBubble_OnPop;
        BubbleBubble.OnStop -= BubbleBubble_OnStop;
        GameUnlockDisplay.OnUnlockAudio -= SayIt;

        FishingRod.OnBobAudio -= BubbleBubble_OnBounce;
        FishingRod.OnPullAudio -= PongBall_OnPaddle;
        FishingRod.OnUpAudio -= Splash;
    }

    private void Navigator_OnGame()
    {
        // Played at normal pitch because shift is false.
        playClip(getRad, false);
    }

    private void Navigator_OnGameEnd()
    {
        playClip(getUnrad, false);
    }

    public delegate void AudioRequestHandler();
    public delegate void SpeakCardHandler(Card c);
    public delegate void TTSRequestHandler(string t);

    private void Table_OnWin()
    {
        // The player name is read from settings each time, so a changed name is used on the next
        // win.
        tts.Speak("Good job " + Settings.CheckString(Settings.StringSetting.PlayerName) + " You won. Thank you for playing radical solitaire", 1f, 0f, true);
        playBgm();
    }

    private void Card_OnFlip(Card c)
    {
        // Picks a random flip clip, then also speaks the flipped card.
        playClip(cardFlip[Random.Range(0, cardFlip.Length)], false);
        SayCard(c);
    }

    private void CardStack_OnAdd(Card c)
    {
        playClip(cardReturn[Random.Range(0, cardReturn.Length)], false);
    }

    private void CardMouse_OnPlace()
    {
        playClip(cardPlace, false);
    }

    private void CardMouse_OnPlaceFail()
    {
        playClip(cardPlaceFail, false);
    }

    private void CardMouse_OnPickUp(Card c)
    {
        playClip(cardPickUp[Random.Range(0, cardPickUp.Length)], false);
    }

    private void PongBall_OnPaddle()
    {
        playClip(paddleBounce, true);
    }

    private void PongBall_OnBallBounce()
    {
        playClip(ballBounce, true);
    }

    private void Brick_OnMultiBalll(Vector2 position)
    {
        playClip(multiball, true);

        // Pitch and offset are randomised, so the spoken word differs each time.
        tts.SpeakPh("m-aw-l-t-ee-b-aw-l", Random.Range(0.9f, 1.1f), Random.Range(-0.9f, 0.9f), true, 2, "multiball");
    }

    private void Brick_OnBreak(Vector2 position)
    {
        playClip(brickBreak, true);
    }

    private void playBgm()
    {
        // Stops any running fade, so it cannot lower the volume again after it is set to 1 here;
        // it also stops any other coroutine this component is running.
        StopAllCoroutines();
        ch[0].volume = 1f;

        ch[0].Play();
    }

    private void stopBgm()
    {
        StartCoroutine(fadeOutBgm());
    }

    IEnumerator fadeOutBgm()
    {
        // Volume falls by one unit per second of frame time, so a full-volume track takes about a
        // second to fade; the loop also ends early if the track stops by itself.
        while (ch[0].isPlaying && ch[0].volume > 0)
        {
            ch[0].volume -= Time.deltaTime;
            yield return null;
        }
        ch[0].Stop();

        yield return null;
    }

    private void playClip(AudioClip c, bool shift)
    {
        // Passing equal bounds (1, 1) makes the other overload set pitch to exactly 1.
        if(shift)
            playClip(c, 0.7f, 1.3f);
        else
            playClip(c, 1f, 1.0f);
    }

    /// <summary>
    /// Uses the pool in turn. It stops whatever the current effect channel is playing, sets its
    /// pitch and clip, and plays it. The index then advances and wraps back to 1, never to 0. With
    /// four sources, successive calls use channels 1, 2, 3, 1 and so on, so a new sound cuts off
    /// the oldest one once all of them are busy.
    /// </summary>
    private void playClip(AudioClip c, float shiftLow, float shiftHigh)
    {
        ch[nextChannel].Stop();
        if (shiftLow < shiftHigh)
        {
            ch[nextChannel].pitch = Random.Range(shiftLow, shiftHigh);
        }
        else
        {
            ch[nextChannel].pitch = 1;
        }
        ch[nextChannel].clip = c;

        ch[nextChannel].Play();

        nextChannel++;
        if (nextChannel == ch.Length)
            nextChannel = 1;
    }
}
