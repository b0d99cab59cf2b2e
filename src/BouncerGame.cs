/*
 * Attaches the minigame card to the bouncer, swaps to the next card on every bounce, and ends the
 * game once the bouncer falls below y = -10.
 */
using UnityEngine;

public class BouncerGame : MonoBehaviour
{
    [SerializeField]
    private Bouncer bouncer;

    private Minigame minigame;

    private void Awake()
    {
        minigame = GetComponent<Minigame>();
    }

    void Start()
    {
        bouncer.SetCard(minigame.Card);
    }

    private void OnEnable()
    {
        Bouncer.OnHit += OnCardHit;
    }

    private void OnCardHit()
    {
        minigame.CardSwapNext();
    }

    private void OnDisable()
    {
        Bouncer.OnHit -= OnCardHit;
    }

    void Update()
    {
        if (bouncer.transform.position.y < -10f)
        {
            bouncer.gameObject.SetActive(false);
            // Moving the bouncer back to the origin makes the check fail on later frames, so
            // EndGame is called once.
            bouncer.transform.position = Vector3.zero;
            minigame.EndGame();
        }
    }
}
