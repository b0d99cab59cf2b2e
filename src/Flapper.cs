/*
 * Controls the flapping player body. It stays kinematic until the first Fire1 press; after that,
 * each press zeroes velocity, pushes up with force 250, tilts the wings and raises OnFlap, and
 * each release tilts the wings the other way. Triggers report through OnCollide whether the
 * collider was a pass or an obstacle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flapper : MonoBehaviour
{
    public delegate void CollideHandler(bool pass);
    static public event CollideHandler OnCollide;

    public delegate void FlapHandler();
    static public event FlapHandler OnFlap;

    Rigidbody2D rb;
    [SerializeField] Transform[] wings;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.isKinematic = true;
    }
    IEnumerator Start()
    {
        while(!Input.GetButtonDown("Fire1"))
        {
            yield return null;
        }
        rb.isKinematic = false;
        while (true)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                rb.velocity = Vector2.zero;
                rb.AddForce(Vector2.up * 250);

                for (int i = 0; i < wings.Length; i++)
                {
                    // Multiplying by localScale.x mirrors the angle for a wing flipped with a
                    // negative x scale; for example, -26 becomes 26 at scale -1.
                    wings[i].rotation = Quaternion.Euler(0, 0, -26 * wings[i].localScale.x);
                }
                if (OnFlap != null)
                {
                    OnFlap();
                }
            }
            if (Input.GetButtonUp("Fire1"))
            {
                for (int i = 0; i < wings.Length; i++)
                {
                    wings[i].rotation = Quaternion.Euler(0, 0, 13 * wings[i].localScale.x);
                }
            }

            yield return null;
        }
    } // Start

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A trigger whose y offset is exactly zero counts as a pass; any other trigger freezes the
        // body by making it kinematic and zeroing its velocity.
        bool pass = collision.offset.y == 0;
        if(!pass)
        {
            rb.isKinematic = true;
            rb.velocity = Vector2.zero;
        }
        if(OnCollide != null)
        {
            OnCollide(pass);
        }
    }
}
