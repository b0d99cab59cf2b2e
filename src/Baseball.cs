/*
 * Runs a batting minigame. Every 3 seconds it launches a copy of a template ball from its starting
 * point, and it counts strikes reported by BaseballStrike. It stops pitching after three strikes
 * and then ends the minigame. When a ball hits a face-down BaseballCard, that card is given the
 * minigame's next good card and turned face up.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Baseball : MonoBehaviour
{
    [SerializeField]
    private Rigidbody2D Ball;

    private List<Rigidbody2D> Balls;

    private Vector3 Origin;

    private int strikes;
    [SerializeField]
    private TMP_Text strikeText;

    private Minigame minigame;

    private void Awake()
    {
        minigame = GetComponent<Minigame>();
    }

    private void Start()
    {
        // Parks the minigame's own card at a local offset of (-20, -20), away from the play area.
        minigame.Card.transform.parent = transform;
        minigame.Card.transform.localPosition = new Vector3(-20f, -20f, 0f);
        Balls = new List<Rigidbody2D>();
        Origin = Ball.transform.position;
        // The scene ball is used only as a template for clones; it is hidden, and its position is
        // kept as the launch point.
        Ball.gameObject.SetActive(false);
        strikeText.text = string.Empty;
        StartCoroutine(Shoot());
    }

    private void OnEnable()
    {
        BaseballStrike.onHit += BaseballStrike_onHit;
        BaseballCard.onHit += BaseballCard_onHit;
    }

    private void BaseballCard_onHit(BaseballCard c)
    {
        if(!c.Card.Revealed)
        {
            // Swapping happens before Id is read, so the hit card takes the id of the card that
            // CardSwapNextGood leaves on minigame.Card.
            minigame.CardSwapNextGood();

            c.Card.Initialze(minigame.Card.Id);
            c.Card.Flip(true);
        }
    }

    private void BaseballStrike_onHit()
    {
        strikes++;
        strikeText.text = string.Empty;
        // The text is rebuilt from the count, giving one X per strike; for example, two strikes
        // show "XX".
        for(int i = 0; i < strikes; i++)
            strikeText.text += "X";
    }

    private void OnDisable()
    {
        BaseballStrike.onHit -= BaseballStrike_onHit;
        BaseballCard.onHit -= BaseballCard_onHit;
    }

    IEnumerator Shoot()
    {
        yield return new WaitForSeconds(3f);

        // Strikes are only checked after each 3-second wait, so the third strike ends pitching at
        // the next check, not at once.
        while (strikes < 3)
        {
            if (Balls.Count > 0)
            {
                // Walking backwards means RemoveAt does not shift any entry that has not been
                // checked yet. Balls below y = -10 are removed, including those sent to y = -20 by
                // BaseballRun.
                for(int i = Balls.Count - 1; i >= 0; i--)
                {
                    if (Balls[i].transform.position.y < -10f)
                    {
                        Destroy (Balls[i].gameObject);
                        Balls.RemoveAt(i);
                    }
                }
            }

            Rigidbody2D ball = Instantiate(Ball, Origin, Quaternion.identity, transform);
            ball.gameObject.SetActive(true);
            Balls.Add(ball);
            yield return new WaitForSeconds(3f);
        }

        yield return new WaitForSeconds(1f);
        minigame.EndGame();
    }
}
