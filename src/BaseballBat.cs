/*
 * Swings the bat with an off-centre upward force when Fire1 is pressed, and reports a hit point
 * when it strikes a body heavier than mass 1.
 */
using UnityEngine;

public class BaseballBat : MonoBehaviour
{
    private Rigidbody2D rb;
    public static event ArenaEffects.ExplosionRequestHandler OnBreak;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if(Input.GetButtonDown("Fire1"))
        {
            // Integer Random.Range gives 500 to 599, scaled by mass so the swing feels the same at
            // any mass. Applying it at world point (1, 0) instead of the centre adds a turning
            // force.
            rb.AddForceAtPosition(Vector2.up * Random.Range(500, 600) * rb.mass, new Vector2(1f, 0f));
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The event carries the first contact point, which ArenaEffects and Audio use for the
        // break effect and sound.
        if (collision.rigidbody.mass > 1 && OnBreak != null)
            OnBreak(collision.GetContact(0).point);
    }
}
