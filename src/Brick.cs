/*
 * A breakable block that counts down its hits on each trigger contact, recolours its line renderer
 * to match the hits left, and on its last hit raises a break event, and a multiball event if it is
 * flagged, before destroying itself.
 */
using UnityEngine;

public class Brick : MonoBehaviour
{
    /// <summary>
    /// Remaining hits; the block breaks when this drops below 1.
    /// </summary>
    public int hits;
    private LineRenderer lr;

    [SerializeField]
    private Color[] colors;
    [SerializeField]
    private bool multiBall;

    public static event ArenaEffects.ExplosionRequestHandler OnBreak;
    public static event ArenaEffects.ExplosionRequestHandler OnMultiBalll;

    void Start()
    {
        lr = GetComponentInChildren<LineRenderer>();
        if (colors.Length > 0)
            lr.startColor = lr.endColor = colors[(hits - 1) % colors.Length];
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        hits--;
        if(hits < 1)
        {
            if (OnBreak != null)
                OnBreak(transform.position);

            // Fires after OnBreak, so listeners hear the break before the multiball.
            if(multiBall && OnMultiBalll != null)
                OnMultiBalll(transform.position);

            Destroy(gameObject);
        }
        else
        {
            if (colors.Length > 0)
                lr.startColor = lr.endColor = colors[(hits - 1) % colors.Length];
        }
    }
}
