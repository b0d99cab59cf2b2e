/*
 * Holds a pile of cards, lays them out, animates cards arriving and decides which cards it
 * accepts. Cards are parented in a chain, with the first card under the stack and each later card
 * under the previous one. The cards list mirrors that chain from bottom to top, so removing a card
 * also removes everything above it. AddCard registers the moved card with all its children and
 * then slides it into place. While it slides, the static OnTravel locks the cursor's input. Every
 * stack also listens to cursor pick-ups to show a hint arrow when it would accept the card.
 * Radical stacks keep no list, and a card landing on one calls the navigator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// a multi-layout stack of cards
/// </summary>
public class CardStack : MonoBehaviour
{
    /// <summary>
    /// Is this card stack a source of play for new cards 
    /// </summary>
    public bool PlayFrom;
    /// <summary>
    /// is this card stack a deck that can be dealt from
    /// </summary>
    public bool DealFrom;
    /// <summary>
    /// fans the cards out downwards instead of piling them on top of each other
    /// </summary>
    [SerializeField]
    bool waterfallLayout;
    /// <summary>
    /// Selects the alternating-colour, descending rule in Accepts, where an empty stack takes a
    /// king.
    /// </summary>
    [SerializeField]
    bool acceptsDecendingOpposites;
    /// <summary>
    /// Selects the same-suit, ascending rule in Accepts, which moves one card at a time and where
    /// an empty stack takes an ace.
    /// </summary>
    [SerializeField]
    bool acceptsAcendingLikes;
    /// <summary>
    /// A radical stack takes any card coming from a PlayFrom stack, never records cards and hands
    /// arrivals to staticCard and the navigator.
    /// </summary>
    [SerializeField]
    bool isRadical;
    [SerializeField]
    StaticCard staticCard;
    [SerializeField]
    GameObject hintArrow;
    public int CardCount { get => cards.Count; }

    /// <summary>
    /// Ordered from bottom, at index 0, to top. The order matches the parent chain built in
    /// AddCard.
    /// </summary>
    List<Card> cards;

    Navigator navigator;

    #region Events
    public static event TravelHandler OnTravel;
    public delegate void TravelHandler(bool active);
    public event AddHandler OnAdd;
    public delegate void AddHandler(Card c);
    public static event AddHandler OnAddStatic;

    private void OnEnable()
    {
        CardMouse.OnPickUp += CardMouse_OnPickUp;
        CardMouse.OnPlace += CardMouse_OnPlace;
        CardMouse.OnPlaceFail += CardMouse_OnPlace;
    }

    private void CardMouse_OnPlace()
    {
        if (hintArrow) { hintArrow.SetActive(false); }
    }

    /// <summary>
    /// Every enabled stack handles each pick-up, so every accepting stack shows its own arrow. The
    /// arrow is placed on the top face-up card, or at the stack origin when the stack is empty or
    /// its top card is face down.
    /// </summary>
    private void CardMouse_OnPickUp(Card c)
    {
        if (Settings.CheckSettingBool(Settings.Setting.Hints) && hintArrow && Accepts(c))
        {
            Card top = GetTopVisibleCard();
            if (top)
            {
                hintArrow.transform.position = top.transform.position;
            }
            else
            {
                hintArrow.transform.position = transform.position;
            }
            hintArrow.SetActive(true);
        }
    }

    private void OnDisable()
    {
        CardMouse.OnPickUp -= CardMouse_OnPickUp;
        CardMouse.OnPlace -= CardMouse_OnPlace;
        CardMouse.OnPlaceFail -= CardMouse_OnPlace;
    }

    #endregion

    private void Awake()
    {
        cards = new List<Card>();
        navigator = GetComponent<Navigator>();
        if (hintArrow) { hintArrow.SetActive(false); }
    }

    /// <summary>
    /// after removing the card from the stack
    /// </summary>
    public void AddCard(Card c)
    {
        // With the waterfall layout, a face-up card on a face-up card fans 0.5 down, and any other
        // case gets a small 0.05 step. The pile layout offsets each card by (0.02, 0.01). Every
        // card sits 0.01 nearer the camera than its parent.
        Vector3 target = Vector3.zero;
        if (cards.Count == 0)
        {
            // Setting the parent keeps the world position, so the card's local position now
            // measures where it was relative to its new parent, and slideCard moves it from there.
            c.transform.parent = transform;
            target = new Vector3(0, 0, -0.01f);
        }
        else
        {
            Card previous = cards[cards.Count - 1];
            c.transform.parent = previous.transform;
            if (waterfallLayout)
            {
                target = c.Revealed && previous.Revealed ? new Vector3(0, -0.5f, -0.01f) : new Vector3(0.01f, -0.05f, -0.01f);
            }
            else
            {
                target = new Vector3(0.02f, 0.01f, -0.01f);
            }
        }
        if (!isRadical)
        {
            // GetComponentsInChildren includes c itself, depth first, so a dragged run is appended
            // bottom to top and each card is re-pointed at this stack.
            Card[] others = c.GetComponentsInChildren<Card>();
            for (int i = 0; i < others.Length; i++)
            {
                cards.Add(others[i]);
                others[i].Stack = this;
            }
        }
        StartCoroutine(slideCard(c, target));
    }

    /// <summary>
    /// Locks input for the duration of the move. The card starts from its current local x and y,
    /// lifted to z -0.1, and moves to the target.
    /// </summary>
    IEnumerator slideCard(Card c, Vector3 targetPosition)
    {
        OnTravel?.Invoke(true);
        Vector3 initPosition = new Vector3(c.transform.localPosition.x, c.transform.localPosition.y, -0.1f);
        // The duration is 0.065 s per unit of distance, so 10 units take 0.65 s. The card spins
        // two full turns only when the move lasts more than 0.2 s, which is about 3.1 units, and
        // the card has fewer than two children.
        float duration = Vector3.Distance(initPosition, targetPosition) * 0.065f;
        float spin = c.transform.childCount < 2 && duration > 0.2f ? 720 : 0;
        float t = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            c.transform.localPosition = Vector3.Lerp(initPosition, targetPosition, t / duration);
            c.cardBody.transform.localRotation = Quaternion.Euler(0, 0, (t / duration) * spin);
            yield return null;
        }
        // Snaps to the exact target and clears the spin, because the last frame can overshoot the
        // Lerp fraction.
        c.transform.localPosition = targetPosition;
        c.cardBody.transform.localRotation = Quaternion.identity;
        OnAdd?.Invoke(c);
        OnAddStatic?.Invoke(c);
        // On a radical stack the card is handed to staticCard and navigator.LoadGame is called,
        // and the travel lock is not released. Only the other branch sends OnTravel(false).
        if (isRadical)
        {
            if (staticCard)
            {
                staticCard.card = c;
            }

            if (navigator)
            {
                //game over
                navigator.LoadGame();
            }
        }
        else
        {
            OnTravel?.Invoke(false);
        }
    }

    /// <summary>
    /// before adding the card to its new stack
    /// </summary>
    public Card RemoveCard(Card c, bool layout = true)
    {
        // The card must be in this stack. It and every card after it are removed, which matches
        // the cards that move with it as its children.
        int start = cards.IndexOf(c);
        cards.RemoveRange(start, cards.Count - start);
        // Layout also flips the newly exposed top card. Card.Dropped passes false when returning a
        // card to the same stack, to avoid that flip.
        if (layout) { Layout(); }
        return c;
    }

    public Card RemoveTopCard()
    {
        Card c = null;
        if (cards.Count > 0)
        {
            c = cards[cards.Count - 1];
            cards.Remove(c);
            Layout();
        }
        return c;
    }

    /// <summary>
    /// Returns null both when the stack is empty and when its top card is face down.
    /// </summary>
    public Card GetTopVisibleCard()
    {
        if (cards.Count > 0)
        {
            Card c = cards[cards.Count - 1];
            if (c.Revealed)
            {
                return c;
            }
        }
        return null;
    }
    /// <summary>
    /// Re-applies the offsets by list order, using only the previous card's face state, and flips a
    /// face-down top card unless this is a dealing deck.
    /// </summary>
    public void Layout()
    {
        if (cards.Count > 0)
        {
            cards[0].transform.localPosition = new Vector3(0, 0, -0.01f);
            for (int c = 1; c < cards.Count; c++)
            {
                cards[c].transform.localPosition = waterfallLayout ?
                    cards[c - 1].Revealed ?
                    new Vector3(0, -0.5f, -0.01f) :
                    new Vector3(0.01f, -0.05f, -0.01f) :
                    new Vector3(0.02f, 0.01f, -0.01f);
            }
            if (!DealFrom && !cards[cards.Count - 1].Revealed)
            {
                cards[cards.Count - 1].Flip();
            }
        }
    }

    /// <summary>
    /// Prints each card's rank and suit to the console, from bottom to top.
    /// </summary>
    public void Audit()
    {
        for (int c = 0; c < cards.Count; c++)
        {
            print(cards[c]);
        }
    }

    /// <summary>
    /// Counts as complete when the stack is empty or its bottom card is face up.
    /// </summary>
    public bool IsComplete()
    {
        if (cards.Count == 0 || cards[0].Revealed)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// see if the proposed card can successfully be added over the card at the top of the stack
    /// </summary>
    public bool Accepts(Card c)
    {
        // This is checked first, so a radical stack takes any card from a PlayFrom stack
        // regardless of rank.
        if (isRadical && c.Stack.PlayFrom) { return true; }
        if (acceptsDecendingOpposites)
        {
            if (cards.Count == 0 && c.Value == 12) { return true; } //no cards, try to add a king
            // The ranks must differ by exactly one and the SuitId parity must differ. For example,
            // a top 7 of hearts (Value 6, SuitId 1) accepts a 6 of spades (Value 5, SuitId 0).
            if (cards.Count > 0 && cards[cards.Count - 1].Value - c.Value == 1 && cards[cards.Count - 1].SuitId % 2 != c.SuitId % 2) { return true; } //loads of cards of the correct value
        }
        if (acceptsAcendingLikes)
        {
            // Held includes c itself, so a length of 1 means no cards ride on it. For example, a
            // top 3 of clubs (Value 2) accepts a lone 4 of clubs (Value 3).
            Card[] held = c.GetComponentsInChildren<Card>();
            if (held.Length == 1 && cards.Count == 0 && c.Value == 0) { return true; } //only one card, no cards on stack and that one is an ace
            if (held.Length == 1 && cards.Count > 0 && cards[cards.Count - 1].Value - c.Value == -1 && cards[cards.Count - 1].SuitId == c.SuitId) { return true; } //only one held card, stack not empty, held is one above stack and the same suit
        }
        return false;
    }
}
