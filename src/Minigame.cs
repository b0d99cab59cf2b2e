/*
 * Tracks the player's held card during a minigame and swaps it with cards still face down in the
 * deck. Awake collects the unrevealed deck cards and the subset that some stack accepts, then
 * fires OnBegin. Games call the swap methods during play. EndGame fires OnEnd and asks the
 * Navigator to close the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class Minigame : MonoBehaviour
{
    public delegate void BeginEndHandler();
    public static event BeginEndHandler OnBegin;
    public static event BeginEndHandler OnEnd;

    [SerializeField]
    private StaticStackList Stacks;
    [SerializeField]
    private StaticDeck staticDeck;
    [SerializeField]
    private StaticCard staticCard;
    public Card Card { get { return staticCard.card; } }
    private List<Card> Cards;
    public List<Card> AvalableCards { get { return Cards; } }
    private List<Card> GoodCards;
    public List<Card> AvalableGoodCards { get { return GoodCards; } }

    private Navigator navigator;

    /// <summary>
    /// Shared cursor into both lists. It only grows, and each list reduces it modulo its own
    /// length.
    /// </summary>
    private int cardHits;

    private void Awake()
    {
        navigator = GetComponent<Navigator>();
        Cards = new List<Card>();
        GoodCards = new List<Card>();
        for (int i = 0; i < staticDeck.Deck.Count; i++)
        {
            if (!staticDeck.Deck[i].Revealed)
            {

                Cards.Add(staticDeck.Deck[i]);
                for(int j = 0; j < Stacks.Stacks.Length; j++)
                {
                    if(Stacks.Stacks[j].Accepts(staticDeck.Deck[i]))
                    {
                        GoodCards.Add(staticDeck.Deck[i]);
                        break;
                    }
                }
            }
        }
        if (OnBegin != null)
            OnBegin.Invoke();
    }

    public void CardSwapNext()
    {
        if (Cards.Count > 0)
        {
            Card SwapCard = Cards[(cardHits) % Cards.Count];

            // Swaps identities by Id instead of moving objects, so the held card stays in place
            // and takes on the deck card's face.
            int tempCardId = SwapCard.Id;
            SwapCard.Initialze(staticCard.card.Id);
            staticCard.card.Initialze(tempCardId);

            staticCard.card.Flip(true);

            // Random.Range with int bounds excludes the upper bound, so the step is 1 to Count-1
            // and the next pick always differs. Example: with 5 cards and cardHits 3, index 3 is
            // used now and the next index is one of 4, 0, 1 or 2.
            cardHits += Random.Range(1, Cards.Count);
        }
    }

    public void CardSwapNextGood()
    {
        if (GoodCards.Count > 0)
        {
            Card SwapCard = GoodCards[(cardHits) % GoodCards.Count];

            int tempCardId = SwapCard.Id;
            SwapCard.Initialze(staticCard.card.Id);
            staticCard.card.Initialze(tempCardId);

            staticCard.card.Flip(true);

            cardHits += Random.Range(1, GoodCards.Count);
        }
    }

    /// <summary>
    /// Swaps only with the first face-down card that has this Id; nothing happens when none
    /// matches.
    /// </summary>
    public void CardSwap(int Id)
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if (Cards[i].Id == Id)
            {
                Cards[i].Initialze(staticCard.card.Id);
                staticCard.card.Initialze(Id);

                staticCard.card.Reveal(true);
                break;
            }
        }
    }

    public void EndGame()
    {
        // Sets the held card upright and moves it below the view before listeners hear that the
        // game ended.
        staticCard.card.transform.rotation = Quaternion.identity;
        staticCard.card.transform.position = new Vector3(0, -6);

        if (OnEnd != null)
            OnEnd.Invoke();
        navigator.CloseGame();
    }

    public bool CheckCard()
    {
        for (int i = 0; i < Stacks.Stacks.Length; i++)
        {
            if (Stacks.Stacks[i].Accepts(staticCard.card))
            {
                return true;
            }
        }

        return false;
    }
}
