/*
 * A card that sways sideways and raises a shared static hit event when something enters its
 * trigger. Each card also listens to that event and hides itself when a different card is hit, so
 * only the most recently hit card can stay revealed.
 */
using UnityEngine;

public class BaseballCard : MonoBehaviour
{
    private Card card;
    public Card Card => card;

    private Vector3 position;
    private Vector3 basePos;

    private float t;

    [SerializeField]
    private float speed = 1f;

    [SerializeField]
    private float play;

    public delegate void HitHandler(BaseballCard c);
    public static event HitHandler onHit;
    void Start()
    {
        card = GetComponent<Card>();
        basePos = position = transform.position;
    }

    private void OnEnable()
    {
        // Each instance subscribes to the static event, so one hit reaches every enabled card as
        // well as Baseball.
        onHit += BaseballCard_onHit;
    }

    private void OnDisable()
    {
        onHit -= BaseballCard_onHit;
    }

    private void BaseballCard_onHit(BaseballCard c)
    {
        // The card that was hit skips this, so it keeps its state while all the others hide.
        if(c != this)
            card.Reveal(false);
    }

    void Update()
    {
        t += Time.deltaTime * speed;

        // Only x sways, by play units either side of the start position; y and z stay as they were
        // at Start.
        position.x = basePos.x + play * Mathf.Sin(t);
        transform.position = position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (onHit != null)
            onHit(this);
    }
}
