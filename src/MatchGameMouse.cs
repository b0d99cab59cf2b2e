/*
 * Acts as the match game's cursor. While it is unlocked, each Fire1 release adds elapsed play time
 * to the Time stat and raycasts forward from the cursor. If the ray hits an unrevealed Card, the
 * card is flipped and reported through OnFlip. The Locked property also switches the cursor sprite
 * between Waiting and Pointer.
 */
using UnityEngine;

public class MatchGameMouse : MonoBehaviour
{
    public delegate void FlipHandler (Card c);

    public event FlipHandler OnFlip;

    [SerializeField]
    private Sprite Waiting;
    [SerializeField]
    private Sprite Pointer;

    private SpriteRenderer spriteRenderer;
    private bool locked = true;
    private float clickTime;
    /// <summary>
    /// Setting this reads spriteRenderer, which Awake assigns, so it relies on Awake having run.
    /// </summary>
    public bool Locked
    {
        get { return locked; }
        set
        {
            locked = value;
            if (locked)
                spriteRenderer.sprite = Waiting;
            else
                spriteRenderer.sprite = Pointer;
        }
    }

    private void Awake ()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer> ();
        clickTime = Time.timeSinceLevelLoad;
    }
    private void timeUpdate ()
    {
        // update the play time stat elapsed time since clicktime
        float diffTime = (Time.timeSinceLevelLoad - clickTime) / 3600f;
        // Seconds since the last click become hours, so 90 s adds 0.025; any single step is capped
        // at 400 hours.
        Settings.IncrementStat (Settings.Setting.Time, Mathf.Min (diffTime, 400.0f));
        clickTime = Time.timeSinceLevelLoad;
    }

    private void Update ()
    {
        if (!locked && Input.GetButtonUp ("Fire1"))
        {
            timeUpdate ();

            // Casts along the cursor's local forward axis and includes trigger colliders; a hit
            // with no Card, or on a revealed one, is ignored.
            if (Physics.Raycast (transform.position, transform.TransformDirection (Vector3.forward), out RaycastHit hit,
                Mathf.Infinity, Physics.AllLayers,
                QueryTriggerInteraction.Collide))
            {

                Card c = hit.collider.GetComponent<Card> ();
                if (c && !c.Revealed)
                {
                    c.Flip (true);
                    if (OnFlip != null)
                        OnFlip (c);
                }
            }
        }
    }
}
