/*
 * Rotates its object each frame by speed degrees per second, or by speed scaled by the sine of
 * level time when sin is set. Each collision reports its position through the static OnHit and
 * marks the spinner hit. If no cooldown is running, the collision switches the spinner off and
 * stops its rotation until Restart clears hit. The spinner then restores its speed and switches
 * back on, and OnChange reports each switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spin : MonoBehaviour
{
    public delegate void ChangeHandler(bool on);
    public event ChangeHandler OnChange;
    [SerializeField]
    private float speed = 1f;

    private bool on = true;

    public bool On { get { return on; } }

    [SerializeField]
    private bool sin;

    private Coroutine cr_cooldown;

    public static event ArenaEffects.ExplosionRequestHandler OnHit;

    // Update is called once per frame
    void Update()
    {
        if (sin)
        {
            // The sine swings the rate between -speed and +speed, so the spinner periodically
            // reverses direction.
            transform.Rotate(0, 0, Time.deltaTime * (speed * Mathf.Sin(Time.timeSinceLevelLoad)));
        }
        else
        {
            transform.Rotate(0, 0, Time.deltaTime * speed);
        }
    }

    private bool hit;

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (OnHit is not null)
        {
            OnHit(transform.position);
        }
        hit = true;
        // A hit while already off sets hit again but starts no second cooldown.
        if (cr_cooldown is null)
            cr_cooldown = StartCoroutine(Cooldown());
    }

    internal void Restart()
    {
        hit = false;
    }

    IEnumerator Cooldown()
    {
        on = false;
        if (OnChange is not null) OnChange(on);
        // Speed is saved before being zeroed, so rotation resumes at its old rate.
        float bkSpeed = speed;
        speed = 0;
        // Checks every frame until Restart clears hit.
        while (hit) {   yield return null;  }
        speed = bkSpeed;
        on = true;
        if (OnChange is not null) OnChange(on);
        cr_cooldown = null;
    }
}
