/*
 * Holds a preset card on a carrier that bobs vertically, and reports that card through a static
 * event when something enters the carrier's 2D trigger.
 */
using UnityEngine;

public class ArenaCard : MonoBehaviour
{
    private Vector3 position;

    [SerializeField]
    private StaticCard staticCard;

    public static event HitHandler OnCardHit;
    public delegate void HitHandler(Card c);

    private void OnEnable()
    {
        if (staticCard)
        {
            // Reparenting on every enable keeps the card centred on this carrier and moving with
            // it.
            staticCard.card.transform.parent = transform;
            staticCard.card.transform.localPosition = Vector3.zero;
        }
    }

    void Start()
    {
        position = transform.localPosition;
    }

    void Update()
    {
        // Uses time since level load instead of a per-object phase, so every ArenaCard bobs in
        // sync, 3 units above and below local y = 0; x and z keep their start values.
        position.y = 3f * Mathf.Sin(Time.timeSinceLevelLoad); 
        transform.localPosition = position;
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        if (staticCard.card && OnCardHit != null)
            OnCardHit(staticCard.card);
    }
}
