/*
 * Runs one claw grab per Fire1 release as a coroutine and ignores presses while a grab is running.
 * The grab stops the paddle tracking X and lowers the claw by lengthening every chain spring until
 * the first reaches 2. It then closes on the toys by enabling the hinge motors and raises the claw
 * back to 0.3. Finally it eases left until x reaches -5.5, then disables the motors and returns
 * control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClawMech : MonoBehaviour
{
    PaddleControl paddle;
    /// <summary>
    /// Non-null while Go runs; cleared at its end, which lets input start a new grab.
    /// </summary>
    Coroutine cr_on;

    [SerializeField] SpringJoint2D[] chain;
    [SerializeField] HingeJoint2D leftArm;
    [SerializeField] HingeJoint2D rightArm;

    public static event Audio.AudioRequestHandler OnMove;
    public static event Audio.AudioRequestHandler OnMotor;

    void Start()
    {
        paddle = GetComponent<PaddleControl>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonUp("Fire1") && cr_on == null)
        {
            cr_on = StartCoroutine(Go());
        }
    }

    IEnumerator Go()
    {
        if(OnMove != null)
        {
            OnMove();
        }

        // With the motors off, the arms hang free while the claw descends; they are driven only
        // from the motor step until the final release.
        leftArm.useMotor = false;
        rightArm.useMotor = false;
        paddle.TrackX = false;
        while (chain[0].distance < 2)
        {
            for(int i = 0; i < chain.Length; i++)
            {
                // Length changes by half a unit per second of fixed time; every spring follows
                // chain[0], which is the only one tested against the limits.
                chain[i].distance += Time.fixedDeltaTime * 0.5f;
            }
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(1);

        if (OnMotor != null)
        {
            OnMotor();
        }
        leftArm.useMotor = true;
        rightArm.useMotor = true;

        yield return new WaitForSeconds(1);

        while (chain[0].distance > 0.3f)
        {
            for (int i = 0; i < chain.Length; i++)
            {
                chain[i].distance -= Time.fixedDeltaTime * 0.5f;
            }
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(3);

        if (OnMove != null)
        {
            OnMove();
        }
        float speed = 0;
        while (transform.position.x > -5.5)
        {            
            // Speed starts at zero and grows by one unit per second until it reaches 1, so the
            // claw accelerates from rest.
            transform.position += Vector3.left * Time.fixedDeltaTime * speed;

            if (speed < 1)
            {
                speed += Time.fixedDeltaTime;
            }
            yield return new WaitForFixedUpdate();
        }


        leftArm.useMotor = false;
        rightArm.useMotor = false;
        if (OnMotor != null)
        {
            OnMotor();
        }
        yield return new WaitForSeconds(1);

        paddle.TrackX = true;
        cr_on = null;
    }

}
