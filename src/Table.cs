/*
 * Sets up and runs one game of solitaire. Start creates 52 cards, shuffles them, deals seven
 * columns and puts the rest on deckBottom. CardMouse events drive drawing, putting cards up on the
 * aces and autocomplete, while DealStart and DealEnd wrap animated sequences with OnDeal(true) and
 * OnDeal(false). Adding a card to any ace or column checks for a win, and CheckForAutoComplete
 * shows completeMsg when some visible top card could go up. The automate and win coroutines are
 * kept in fields so neither is started while already running.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Table : MonoBehaviour
{
    [SerializeField] private StaticStackList Stacks;
    [SerializeField] private StaticDeck staticDeck;
    [SerializeField] private StaticCard staticCard;
    [SerializeField] private GameObject table;
    [SerializeField] private Card pf_Card;
    [SerializeField] private Rigidbody2D pf_Dropper;
    [SerializeField] private CardStack[] columns;
    [SerializeField] private CardStack[] aces;
    [SerializeField] private CardStack deckBottom;
    [SerializeField] private CardStack deckTop;
    [SerializeField] private TMP_Text completeMsg;
    public delegate void DealHandler(bool activeDeal);
    public delegate void WinHandler();
    public static event DealHandler OnDeal;
    public static event WinHandler OnWin;
    private Coroutine automateUpCr;
    private Coroutine crWin;
    private Navigator navigator;
    private string autoUpText;

    [SerializeField] private GameObject BG;

    private void Awake()
    {
        navigator = GetComponent<Navigator>();
        autoUpText = completeMsg.text;
        List<CardStack> stacks = new List<CardStack>();
        stacks.AddRange(aces);
        stacks.AddRange(columns);
        Stacks.Stacks = stacks.ToArray();
    }

    IEnumerator Start()
    {
        yield return null;

        staticDeck.Deck = new List<Card>();
        for (int i = 0; i < 52; i++)
        {
            Card card = Instantiate(pf_Card, new Vector3(0, -7, 0), Quaternion.identity, transform);
            card.Initialze(i);
            staticDeck.Deck.Add(card);
        }

        staticDeck.Deck.Sort(new Card.RandomComparer());
        yield return new WaitForSeconds(0.5f);

        DealStart();
        Settings.IncrementStat(Settings.Setting.Games, 1);
        Settings.SaveOptions();

        int cardCount = staticDeck.Deck.Count;
        // Deals in rounds: round i gives one card to each column from i to 6, taken from the end
        // of the Deck list. Column j gets j + 1 cards, and the card from round j is turned up. For
        // example, column 2 receives cards in rounds 0, 1 and 2, and its third card is the face-up
        // one. The deal uses 28 cards.
        for (int i = 0; i < 7; i++)
        {
            for (int j = i; j < 7; j++)
            {
                columns[j].AddCard(staticDeck.Deck[cardCount - 1]);
                if (i == j)
                {
                    staticDeck.Deck[cardCount - 1].Reveal(true);
                }
                cardCount--;
                yield return new WaitForSeconds(0.1f);
            }
        }
        // The remaining 24 cards go to deckBottom one per physics step, without Reveal.
        while (cardCount > 0)
        {
            deckBottom.AddCard(staticDeck.Deck[cardCount - 1]);
            cardCount--;
            yield return new WaitForFixedUpdate();
        }
        DealEnd();
    }


    private void OnEnable()
    {
        CardMouse.OnDeal += DrawCards;
        CardMouse.OnPutUp += CardMouse_OnPutUp;
        CardMouse.OnAutomate += CardMouse_OnAutomate;
        CardMouse.OnAutomateCheck += AutomateCheck;
        CardMouse.OnPickUp += CardMouse_OnPickUp;
        for (int i = 0; i < aces.Length; i++)
        {
            aces[i].OnAdd += Table_OnAdd;
        }
        for (int i = 0; i < columns.Length; i++)
        {
            columns[i].OnAdd += Table_OnAdd;
        }
        Navigation.OnGameStart += Navigation_OnGameStart;
        Navigation.OnGameEnd += Navigation_OnGameEnd;
    }

    private void CardMouse_OnPickUp(Card c)
    {
        // Picking up a card cancels a pending autocomplete check and hides the message.
        if (ch_CheckForAutoComplete != null)
        {
            StopCoroutine(ch_CheckForAutoComplete);
        }
        completeMsg.gameObject.SetActive(false);
    }

    private void CardMouse_OnAutomate()
    {
        // Ignored while an automate run is going; automateUp clears the field at its end.
        if (automateUpCr == null)
        {
            automateUpCr = StartCoroutine(automateUp());
        }
    }

    private void Navigation_OnGameStart()
    {
        DealStart();
        table.SetActive(false);
    }

    private void Navigation_OnGameEnd()
    {
        table.SetActive(true);
        // A card still held in staticCard when the game ends is put back on deckTop.
        if (staticCard.card)
        {
            deckTop.AddCard(staticCard.card);
            staticCard.card = null;
        }
        DealEnd();
    }

    /// <summary>
    /// Gives the card to the first ace stack that accepts it and reports whether any did.
    /// automateUp uses the same method.
    /// </summary>
    private bool CardMouse_OnPutUp(Card c)
    {
        for (int i = 0; i < aces.Length; i++)
        {
            if (aces[i].Accepts(c))
            {
                c.Dropped(aces[i]);
                return true;
            }
        }
        return false;
    }

    private void Table_OnAdd(Card c)
    {
        // Only the columns are counted, so the win starts once every column is empty, whatever is
        // left in deckBottom and deckTop. crWin keeps the win from starting twice.
        int cardsInPlay = 0;
        for (int i = 0; i < columns.Length; i++)
        {
            cardsInPlay += columns[i].CardCount;
        }
        if (cardsInPlay == 0 && crWin == null)
        {
            crWin = StartCoroutine(win());
        }
    }

    private void OnDisable()
    {
        CardMouse.OnDeal -= DrawCards;
        CardMouse.OnPutUp -= CardMouse_OnPutUp;
        CardMouse.OnAutomate -= CardMouse_OnAutomate;
        CardMouse.OnAutomateCheck -= AutomateCheck;
        CardMouse.OnPickUp -= CardMouse_OnPickUp;
        for (int i = 0; i < aces.Length; i++)
        {
            aces[i].OnAdd -= Table_OnAdd;
        }
        for (int i = 0; i < columns.Length; i++)
        {
            columns[i].OnAdd -= Table_OnAdd;
        }
        Navigation.OnGameStart -= Navigation_OnGameStart;
        Navigation.OnGameEnd -= Navigation_OnGameEnd;
    }

    private void DrawCards()
    {
        StartCoroutine(drawCards(Settings.CheckSettingBool(Settings.Setting.DrawThree) ? 3 : 1));
    }

    IEnumerator drawCards(int drawNum)
    {
        DealStart();
        // When deckBottom has a card, up to drawNum cards move to deckTop face up, 0.15 s apart.
        // When deckBottom is empty, every card on deckTop goes back to deckBottom face down, one
        // per physics step.
        Card c = deckBottom.RemoveTopCard();
        if (c)
        {
            c.Reveal(true);
            deckTop.AddCard(c);
            for (int i = 1; i < drawNum; i++)
            {
                c = deckBottom.RemoveTopCard();
                if (c)
                {
                    yield return new WaitForSeconds(0.15f);
                    deckTop.AddCard(c);
                    c.Reveal(true);
                }
            }
        }
        else
        {
            c = deckTop.RemoveTopCard();
            while (c != null)
            {
                deckBottom.AddCard(c);
                c.Reveal(false);
                c = deckTop.RemoveTopCard();
                yield return new WaitForFixedUpdate();
            }
        }
        DealEnd();
    }

    Coroutine ch_CheckForAutoComplete;
    IEnumerator win()
    {
        yield return null;
        Settings.IncrementStat(Settings.Setting.Wins, 1);
        Settings.SaveOptions();

        if (OnWin != null)
        {
            OnWin();
        }
        DealStart();
        // Deck.Count / 4 is 13 for 52 cards. Each of the 13 rounds takes the top card off each ace
        // stack and drops it under a new pf_Dropper body with a random push of up to 100.
        for (int n = 0; n < staticDeck.Deck.Count / 4; n++)
        {
            for (int j = 0; j < aces.Length; j++)
            {
                Card c = aces[j].RemoveTopCard();
                if (c)
                {
                    Rigidbody2D d = Instantiate(pf_Dropper, c.transform.position, c.transform.rotation, transform);
                    c.transform.parent = d.transform;
                    d.AddForce(Random.insideUnitCircle * 100);
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
        yield return new WaitForSeconds(5);
        navigator.Navigate("Title");
        crWin = null;
    }

    IEnumerator automateUp()
    {
        DealStart();
        bool go = true;
        // Repeats whole passes over the column tops and then the deckTop card until a pass puts
        // nothing up, since one card going up can expose another. The frame yields spread each
        // pass over several frames.
        while (go)
        {
            go = false;
            Card c = null;
            for (int i = 0; i < columns.Length; i++)
            {
                c = columns[i].GetTopVisibleCard();
                if (c != null)
                {
                    if (CardMouse_OnPutUp(c))
                    {
                        go = true;
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                yield return null;
            }
            c = deckTop.GetTopVisibleCard();
            if (c != null)
            {
                if (CardMouse_OnPutUp(c))
                {
                    go = true;
                    yield return new WaitForSeconds(0.1f);
                }
            }
            yield return null;
        }
        DealEnd();
        automateUpCr = null;
    }

    private void DealStart()
    {
        // Stops any pending autocomplete check and hides the message, so an older result is not
        // shown during the sequence.
        if (OnDeal != null)
        {
            OnDeal(true);
        }
        if (ch_CheckForAutoComplete != null)
        {
            StopCoroutine(ch_CheckForAutoComplete);
        }
        completeMsg.gameObject.SetActive(false);
    }

    private void DealEnd()
    {
        // Only signals OnDeal(false); it does not start a new autocomplete check.
        if (OnDeal != null)
        {
            OnDeal(false);
        }
    }

    /// <summary>
    /// Shows the autocomplete message when a face-up card on top of the waste pile or a column
    /// can be put up on the aces.
    /// </summary>
    private void AutomateCheck()
    {
        if (ch_CheckForAutoComplete != null)
        {
            StopCoroutine(ch_CheckForAutoComplete);
        }
        // Restarting the coroutine works as a debounce. Calls less than 0.5 s apart stop the
        // earlier run, so only the last check reaches its result.
        ch_CheckForAutoComplete = StartCoroutine(CheckForAutoComplete());
    }

    IEnumerator CheckForAutoComplete()
    {
        // Checks whether any visible top card can be put up on the aces.
        completeMsg.gameObject.SetActive(false);
        // The text is set while the message is hidden and is restored to the copy saved in Awake
        // at the end.
        completeMsg.text = "Thinking...";
        yield return new WaitForSeconds(0.5f);
        bool accepts = false;
        // deckTop is tried first; the columns are only scanned while no accepting ace has been
        // found.
        Card c = deckTop.GetTopVisibleCard();
        if (c != null)
        {
            for (int i = 0; i < aces.Length; i++)
            {
                accepts = accepts || aces[i].Accepts(c);
            }
        }
        if (!accepts)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                if (!accepts)
                {
                    c = columns[i].GetTopVisibleCard();
                    if (c != null)
                    {
                        for (int j = 0; j < aces.Length; j++)
                        {
                            accepts = accepts || aces[j].Accepts(c);
                        }
                    }
                }
            }
        }
        completeMsg.gameObject.SetActive(accepts);
        completeMsg.text = autoUpText;
        ch_CheckForAutoComplete = null;
    }
}
