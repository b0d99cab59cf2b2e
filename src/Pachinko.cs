/*
 * Runs a pachinko minigame in which the player fires balls from a hand of BallCount and earns
 * payout that can be banked back into that hand. The Shoot coroutine launches copies of the hidden
 * template Ball upward from Origin while Fire1 is held or sticky firing is on, and removes every
 * ball that has fallen below Origin. Update steers aim with horizontal mouse movement, shows it on
 * the power bar, and banks Payout into BallCount on a Fire2 or Fire3 release. A target hit moves
 * the ball to Gutter and adds 2 to Payout; a spinner switching off adds 5. The minigame ends one
 * second after no balls are left in hand or in play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Pachinko : MonoBehaviour
{
    [SerializeField]
    private Rigidbody2D Ball;
    [SerializeField]
    private int BallCount = 1000;
    [SerializeField]
    private Vector2 Origin;
    /// <summary>
    /// Set in Start to one unit below Origin, so a ball moved here is caught by Shoot's
    /// below-Origin sweep on its next pass and destroyed.
    /// </summary>
    private Vector2 Gutter;
    [SerializeField]
    private Vector2 AimRange;
    [SerializeField]
    private PachinkoTarget target;
    private int Payout = 0;
    /// <summary>
    /// Balls currently in flight; Shoot keeps at most 50 and removes each one once it drops below
    /// Origin.
    /// </summary>
    private List<Rigidbody2D> Balls;
    /// <summary>
    /// Upward force per unit of ball mass, clamped to AimRange every frame.
    /// </summary>
    private float aim;
    private Minigame minigame;

    [SerializeField]
    private TMP_Text TextBallsLeft;
    [SerializeField]
    private TMP_Text Header;

    /// <summary>
    /// When the StickyMouse setting is on, each Fire1 release toggles this flag, and Shoot keeps
    /// firing while it is set without the button being held.
    /// </summary>
    private bool stickyMouse = false;
    [SerializeField]
    private Spin[] spinners;

    [SerializeField]
    private Transform power;

    void Awake()
    {
        minigame = GetComponent<Minigame>();
        Balls = new List<Rigidbody2D>();
    }

    void Start()
    {
        Gutter = Origin;
        Gutter.y -= 1;
        Ball.gameObject.SetActive(false);
        // The minigame's card is parented to the target and zeroed in place, so it sits on and
        // moves with the target.
        minigame.Card.transform.parent = target.transform;
        minigame.Card.transform.localPosition = Vector3.zero;
        minigame.Card.transform.localRotation = Quaternion.identity;
        Header.gameObject.SetActive(false);
        // Aim starts midway through AimRange, e.g. range (200, 600) starts at 400, before Shoot's
        // first pass can fire.
        aim = (AimRange.x + AimRange.y) / 2.0f;
        StartCoroutine(Shoot());
    }

    void OnEnable()
    {
        // Subscriptions are paired with the removals in OnDisable, so a disabled machine receives
        // no hits or spinner changes.
        target.OnHit += Target_OnHit;
        for (int i = 0; i < spinners.Length; ++i)
        {
            spinners[i].OnChange += Spin_OnChange;
        }
    }

    private void Spin_OnChange(bool on)
    {
        if (!on)
        {
            // Each spinner that switches off adds 5 to Payout; switching back on adds nothing.
            Payout += 5;
            TextBallsLeft.text = $"PAYOUT\n{Payout}\n\nBALLS REMAINING\n{BallCount}";
        }
        // The header shows only when every spinner is off; a single spinner still on hides it.
        bool hide = true;
        for (int i = 0; i < spinners.Length; ++i)
        {
            hide = hide && !spinners[i].On;
        }
        Header.gameObject.SetActive(hide);
    }

    private void Target_OnHit(GameObject go)
    {
        // The object that entered the target is sent to Gutter, below Origin, so Shoot destroys it
        // instead of letting it keep bouncing.
        go.transform.position = Gutter;
        Payout += 2;
        TextBallsLeft.text = $"PAYOUT\n{Payout}\n\nBALLS REMAINING\n{BallCount}";
        minigame.CardSwapNextGood();
    }

    void OnDisable()
    {
        target.OnHit -= Target_OnHit;
        for (int i = 0; i < spinners.Length; ++i)
        {
            spinners[i].OnChange -= Spin_OnChange;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Moving the mouse right lowers aim. The change is scaled by frame time, a factor of 8 and
        // the MouseSense setting.
        aim -= Input.GetAxis("Mouse X") * Time.deltaTime * 8f * Settings.CheckSetting(Settings.Setting.MouseSense);
        aim = Mathf.Clamp(aim, AimRange.x, AimRange.y);
        // The power bar's x scale is aim's fraction of the range; for example, with range (200,
        // 600) and aim 300 it is 0.25.
        power.localScale = new Vector3((aim - AimRange.x) / (AimRange.y - AimRange.x), 1, 1);

        if (Settings.CheckSettingBool(Settings.Setting.StickyMouse))
        {

            if (Input.GetButtonUp("Fire1"))
            {
                stickyMouse = !stickyMouse;
            }
        }

        // Releasing Fire2 or Fire3 moves the whole payout into the hand and resets Payout to zero.
        if (Input.GetButtonUp("Fire2") || Input.GetButtonUp("Fire3"))
        {
            BallCount += Payout;
            Payout = 0;
            TextBallsLeft.text = $"PAYOUT\n{Payout}\n\nBALLS REMAINING\n{BallCount}";
        }
    }

    IEnumerator Shoot()
    {
        // The loop keeps running while balls remain in flight, so the last shots can still score
        // before the game ends.
        while (BallCount > 0 || Balls.Count > 0)
        {
            if (Balls.Count > 0)
            {
                // The list is walked backwards so that RemoveAt does not skip the element that
                // shifts into the removed slot.
                for (int i = Balls.Count - 1; i >= 0; --i)
                {
                    if (Balls[i].transform.position.y < Origin.y)
                    {
                        Destroy(Balls[i].gameObject);
                        Balls.RemoveAt(i);
                    }
                }
            }

            if (Input.GetButton("Fire1") || stickyMouse)
            {
                // No ball is fired once 50 are in flight or the hand is empty; after each shot the
                // loop waits 0.2 s.
                if (Balls.Count < 50 && BallCount > 0)
                {
                    // Each shot starts at a random point within 0.1 units of Origin and is
                    // parented to this machine.
                    Rigidbody2D pb = Instantiate(Ball, Origin + Random.insideUnitCircle * 0.1f, Quaternion.identity, transform);
                    pb.gameObject.SetActive(true);
                    // Multiplying by mass gives the same upward acceleration whatever the ball
                    // prefab's mass.
                    pb.AddForce(Vector2.up * aim * pb.mass);
                    Balls.Add(pb);
                    BallCount--;
                    // The payout line is shown only while there is unbanked payout.
                    if (Payout > 0)
                    {
                        TextBallsLeft.text = $"PAYOUT\n{Payout}\n\nBALLS REMAINING\n{BallCount}";
                    }
                    else
                    {
                        TextBallsLeft.text = $"BALLS REMAINING\n{BallCount}";
                    }
                    yield return new WaitForSeconds(0.2f);
                }
            }
            // Yields one frame per pass, so the sweep and fire check run once per frame.
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        minigame.EndGame();
    }
}
