/*
 * A card carrier that is knocked upward each time something enters its trigger, and announces each
 * hit for sound, screen effects and card swapping. Each hit makes it heavier under gravity, so the
 * game speeds up.
 */
using UnityEngine;

public class Bouncer : MonoBehaviour
{
    private Rigidbody2D body;

    public delegate void HitHandler();
    public static event HitHandler OnHit;

    public static event ArenaEffects.FlashRequestHandler OnEffectsRequest;

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    public void SetCard(Card c)
    {
        c.transform.parent = transform;
        c.transform.localPosition = Vector3.zero;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (OnHit != null)
            OnHit();

        if (OnEffectsRequest != null)
            OnEffectsRequest();

        // Clearing velocity first makes every bounce the same size, whatever the speed the body
        // had before the hit.
        body.velocity = Vector2.zero;

        
        // The upward part grows with gravityScale to match the stronger fall. The sideways part
        // pushes away from the hitter: a hitter 1 unit to the right gives (-200, 0).
        body.AddForceAtPosition(Vector2.up * body.gravityScale * 500f + Vector2.left * (collision.gameObject.transform.position.x - transform.position.x) * 200f, collision.gameObject.transform.position);
        // The gravity scale grows with each hit: 1, then 1.2, then 1.44.
        body.gravityScale *= 1.2f;
    }
}
