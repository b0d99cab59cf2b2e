/*
 * Moves a pong ball in a straight line, one trajectoryStep scaled by speedUp per second. Start
 * picks a random leftward heading. A paddle contact sets the heading from where the ball struck
 * the paddle, and any other trigger bounces it according to that collider's offset. Each contact
 * speeds the ball up until speedUp reaches 20 or more. A ball that goes more than 10 units from
 * the world origin stops and reports itself through OnBallLoss.
 */
using System;
using UnityEngine;

public class PongBall : MonoBehaviour
{
    /// <summary>
    /// Direction step; after Start or a paddle hit, |x| + |y| is 1.
    /// </summary>
    private Vector2 trajectoryStep = new Vector2(-0.5f, 0.5f);

    public delegate void BallLossHandler(PongBall pb);
    public event BallLossHandler OnBallLoss;

    public delegate void BallBounceHandler();
    public static event BallBounceHandler OnBallBounce;

    public delegate void BallPaddleHandler();
    public static event BallPaddleHandler OnPaddle;

    public void Flip()
    {
        trajectoryStep.x *= -1f;
    }

    private void Start()
    {
        float verticalStep = UnityEngine.Random.Range(-0.5f, 0.5f);
        // The horizontal share is what remains of 1 and is always leftward; for example, a
        // vertical share of 0.3 gives (-0.7, 0.3).
        trajectoryStep.x = -(1f - Mathf.Abs(verticalStep));
        trajectoryStep.y = verticalStep;
    }

    private float speedUp = 4f;
    private void Update()
    {
        transform.Translate(trajectoryStep * speedUp * Time.deltaTime);
        // Zeroing the step stops movement before subscribers are told of the loss.
        if (trajectoryStep.sqrMagnitude > 0 && Mathf.Abs(transform.position.x) > 10f ||
            Mathf.Abs(transform.position.y) > 10f)
        {
            trajectoryStep = Vector2.zero;
            if (OnBallLoss is not null) OnBallLoss.Invoke(this);
        }
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        PaddleControl pc = c.GetComponent<PaddleControl>();
        if (pc)
        {
            // The offset from the paddle's centre sets the angle; for example, hitting 0.3 above
            // centre gives (0.7, 0.3), moving toward +x.
            float y = transform.position.y - pc.transform.position.y;
            trajectoryStep.x = 1f - Mathf.Abs(y);
            trajectoryStep.y = y;
            if (OnPaddle is not null) OnPaddle.Invoke();
        }
        else
        {
            /* Ok, just reverse one if the current vector is already heading into the wall. otherwise everything looks glitchy. */
            if (c.offset.x < 0 && c.offset.y == 0)
            {
                trajectoryStep.x = Mathf.Abs(trajectoryStep.x);
            }
            else if (c.offset.x > 0 && c.offset.y == 0)
            {
                trajectoryStep.x = -Mathf.Abs(trajectoryStep.x);
            }
            else if (c.offset.x == 0 && c.offset.y < 0)
            {
                trajectoryStep.y = Mathf.Abs(trajectoryStep.y);
            }
            else if (c.offset.x == 0 && c.offset.y > 0)
            {
                trajectoryStep.y = -Mathf.Abs(trajectoryStep.y);
            }
            else
            {
                // A collider with a diagonal offset or no offset just reverses the horizontal
                // direction.
                trajectoryStep.x *= -1f;
            }
            if (OnBallBounce is not null) OnBallBounce.Invoke();
        }
        // Grows 2.5% per contact: 4 reaches about 19.9 after 65 contacts, and the 66th takes it to
        // about 20.4, where growth stops.
        if (speedUp < 20f)
        {
            speedUp *= 1.025f;
        }
    }
}
