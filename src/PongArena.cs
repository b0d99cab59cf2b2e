/*
 * Runs a pong arena. Start waits one second and spawns the first ball, and each brick multiball
 * event spawns two more at the given local position. Every lost ball is unsubscribed, removed and
 * destroyed, then counted in the Balls stat and uploaded with the other stats. Losing the last
 * ball closes the game through Navigator. Card hits advance the minigame to its next card.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PongArena : MonoBehaviour
{
    [SerializeField]
    private PongBall pf_ball = default;

    private List<PongBall> balls = default;
    private Navigator navigator;
    private Minigame minig;

    private void Awake()
    {
        navigator = GetComponent<Navigator>();
        minig = GetComponent<Minigame>();
    }

    /// <summary>
    /// The two extra balls start at the same spot; each picks its own random heading in its Start.
    /// </summary>
    private void Brick_OnMultiBalll(Vector2 position)
    {
        PongBall pb = Instantiate(pf_ball, transform);
        pb.transform.localPosition = position;
        pb.OnBallLoss += OnBallLoss;
        balls.Add(pb);
        pb = Instantiate(pf_ball, transform);
        pb.transform.localPosition = position;
        pb.OnBallLoss += OnBallLoss;
        balls.Add(pb);

    }

    void OnEnable()
    {
        Brick.OnMultiBalll += Brick_OnMultiBalll;
        ArenaCard.OnCardHit += OnCardHit;
    }

    void OnDisable()
    {
        Brick.OnMultiBalll -= Brick_OnMultiBalll;
        ArenaCard.OnCardHit -= OnCardHit;
    }

    private IEnumerator Start()
    {
        // The list is created before the one-second wait, so balls added by multiball during the
        // wait are kept.
        balls = new List<PongBall>();
        yield return new WaitForSeconds(1.0f);
        PongBall pb = Instantiate(pf_ball, transform);
        pb.OnBallLoss += OnBallLoss;
        balls.Add(pb);
    }

    private void OnCardHit(Card card)
    {
        minig.CardSwapNextGood();
    }

    private void OnBallLoss(PongBall pb)
    {
        // Unsubscribing before Destroy keeps this arena from holding a handler on a destroyed
        // ball.
        pb.OnBallLoss -= OnBallLoss;
        balls.Remove(pb);
        Destroy(pb.gameObject);

        Settings.IncrementStat(Settings.Setting.Balls);
        Settings.SynchStats();

        // The game closes only when no ball at all remains, including multiball extras.
        if (balls.Count < 1)
        {
            navigator.CloseGame();
        }
    }
}
