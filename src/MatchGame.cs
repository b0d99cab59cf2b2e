using UnityEngine;

public class MatchGame : MonoBehaviour
{
    [SerializeField]
    private Card pf_card;
    [SerializeField]
    private MatchGameMouse mouse;

    private Minigame minigame;
    private Card[] cards;
    private Card cardA;
    private Card cardB;
    public static event ArenaEffects.FlashRequestHandler OnRequsetFlash;

    void Awake ()
    {
        minigame = GetComponent<Minigame> ();
    }
    private void OnEnable ()
    {
        mouse.OnFlip += Mouse_OnFlip;
    }

    private void OnDisable ()
    {
        mouse.OnFlip -= Mouse_OnFlip;
    }

    /// <summary>
    /// The first flipped card is held. The second locks the mouse until checkMatch ends, so no
    /// third card can be flipped.
    /// </summary>
    private void Mouse_OnFlip (Card c)
    {
        if (cardA == null)
        {
            cardA = c;
            return;
        }
        if (cardB == null)
        {
            cardB = c;
            mouse.Locked = true;
            StartCoroutine (checkMatch ());
        }
    }

    private System.Collections.IEnumerator checkMatch ()
    {
        yield return new WaitForSeconds (1.5f);
        if (cardA.Id == cardB.Id)
        {
            // A match ends the whole game at once: the player's card becomes the matched face-down
            // card. The pair of minigame.Card itself has no face-down card, so the card stays.
            minigame.CardSwap (cardA.Id);
            yield return new WaitForSeconds (0.5f);
            minigame.EndGame ();
        }
        else
        {
            cardA.Reveal (false);
            cardB.Reveal (false);
            if (OnRequsetFlash != null)
                OnRequsetFlash ();
        }
        cardA = cardB = null;
        yield return new WaitForSeconds (0.1f);
        mouse.Locked = false;
    }

    // Start is called before the first frame update
    private System.Collections.IEnumerator Start ()
    {
        mouse.Locked = true;
        // 40 cards in an 8 by 5 grid. Slots 0 and 1 hold the target pair; the other 38 cycle
        // through up to 19 available ids.
        cards = new Card[40];
        int[] cardIds = new int[40];
        cardIds[0] = cardIds[1] = minigame.Card.Id;
        if (minigame.AvalableCards.Count > 0)
        {
            for (int i = 0; i < 38; i++)
            {
                cardIds[i + 2] = minigame.AvalableCards[i % Mathf.Min (minigame.AvalableCards.Count, 19)].Id;
            }
            // Shuffles by swapping each slot with a random one at or before it. With no available
            // cards the array is left unshuffled and every other slot stays 0.
            for (int i = cardIds.Length - 1; i > 0; i--)
            {
                int j = Random.Range (0, i + 1);
                int id = cardIds[i];
                cardIds[i] = cardIds[j];
                cardIds[j] = id;
            }
        }

        yield return new WaitForSeconds (1.0f);
        for (int i = 0; i < 40; i++)
        {
            yield return new WaitForSeconds (0.1f);
            // Columns are 1.5 apart starting at x = -5.25; rows are 2 apart starting at y = -4.
            cards[i] = Instantiate (pf_card, new Vector3 (i / 5 * 1.5f - 5.25f, i % 5 * 2f - 4f, 0), Quaternion.identity, transform);
            cards[i].Initialze (cardIds[i % cardIds.Length]);
            cards[i].Peek ();
        }
        mouse.Locked = false;
    }
}

