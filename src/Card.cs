/*
 * Represents one playing card: its face text and colour, its face-down state and its flip
 * animations. Initialze decodes an integer into rank and suit and leaves the card face down.
 * Revealed is derived only from whether the back object is active, so Reveal, Flip and Peek all
 * work by toggling that object. Dropped is the drop entry point used by the cursor. It asks the
 * target CardStack to accept the card, and otherwise puts the card back on its own stack. Two
 * comparers are provided for sorting cards.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour
{
    [SerializeField]
    TMP_Text Number;
    [SerializeField]
    TMP_Text Number2;
    [SerializeField]
    TMP_Text Suit;
    [SerializeField]
    GameObject back;
    public GameObject cardBody;
    [SerializeField]
    Color red;
    [SerializeField]
    Color black;
    public CardStack Stack;
    public int Id;
    public int Value;
    public int SuitId;

    public static event FlipHandler OnFlip;
    public delegate void FlipHandler(Card c);

    /// <summary>
    /// This is the single source of truth for the face-up state. No separate flag is kept.
    /// </summary>
    public bool Revealed { get { return !back.activeSelf; } }

    /// <summary>
    /// The rank is id % 13, where 0 is an ace, 1 to 9 print as 2 to 10, and 10 to 12 are J, Q and
    /// K. The suit is id / 13. For example, id 25 gives Value 12 and SuitId 1, which is a red K of
    /// hearts.
    /// </summary>
    public void Initialze(int id)
    {
        Id = id % 53;
        Value = id % 13;
        SuitId = id / 13;

        if (Value == 0)
        {
            Number2.text = Number.text = "A";
        }
        else if (Value == 10)
        {
            Number2.text = Number.text = "J";
        }
        else if (Value == 11)
        {
            Number2.text = Number.text = "Q";
        }
        else if (Value == 12)
        {
            Number2.text = Number.text = "K";
        }
        else
        {
            Number2.text = Number.text = (Value + 1).ToString();
        }

        // Any SuitId above 2 falls to the default case. Suits 0 and 2 are black and suits 1 and 3
        // are red, and CardStack.Accepts relies on this even/odd split for alternating colours.
        switch (SuitId)
        {
            case 0:
                Suit.text = "♠"; //spade
                Number2.color = Number.color = Suit.color = black;
                break;
            case 1:
                Suit.text = "♥"; //heart
                Number2.color = Number.color = Suit.color = red;
                break;
            case 2:
                Suit.text = "♣"; //club
                Number2.color = Number.color = Suit.color = black;
                break;
            default:
                Suit.text = "♦"; //diamond
                Number2.color = Number.color = Suit.color = red;
                break;
        }
        back.SetActive(true);
    }

    public override string ToString()
    {
        return Number.text + " " + Suit.text;
    }

    /// <summary>
    /// On success the card and every card above it leave the old stack, which then lays itself out
    /// again. On failure they are removed without a re-layout and added straight back. Without
    /// that, Layout would flip the newly exposed card face up even though the dropped card returns
    /// on top of it.
    /// </summary>
    public void Dropped(CardStack target)
    {
        if (target && target.Accepts(this))
        {
            target.AddCard(Stack.RemoveCard(this));
        }
        else
        {
            Stack.AddCard(Stack.RemoveCard(this, false));
        }
    }

    public void Reveal(bool show = true)
    {
        if (show)
        { back.SetActive(false); }
        else
        { back.SetActive(true); }
    }

    /// <summary>
    /// Animates only a face-down card, so calling Flip on a card that is already face up does
    /// nothing.
    /// </summary>
    public void Flip(bool show = true)
    {
        if (!Revealed) { StartCoroutine(doReveal(show)); }
    }

    public void Peek()
    {
        if (!Revealed) { StartCoroutine(doPeek()); }
    }

    /// <summary>
    /// Reveals the card and then hides it again, so the face shows for one full flip animation.
    /// </summary>
    IEnumerator doPeek()
    {
        yield return doReveal();
        yield return doReveal(false);
    }

    IEnumerator doReveal(bool show = true)
    {
        // OnFlip fires only when the card is being shown, so hiding at the end of a Peek raises no
        // event.
        if (show && OnFlip != null) { OnFlip(this);}
        // Picks at random whether the card squashes horizontally or vertically.
        bool left = Random.Range(0, 2) == 1;
        yield return null;
        float time = 0;
        Vector3 targetScale = new Vector3(1f, 1f, 1f);
        while (time < 0.15f)
        {
            time += Time.deltaTime;
            if (left)
            {
                targetScale.x = Mathf.Lerp(1, 0, time / 0.15f);
            }
            else
            {
                targetScale.y = Mathf.Lerp(1, 0, time / 0.15f);
            }
            transform.localScale = targetScale;
            yield return null;
        }
        // The face is swapped at the midpoint, when the scale is zero, so the change is never
        // seen. Each half lasts 0.15 s.
        back.SetActive(!show);
        time = 0;
        while (time < 0.15f)
        {
            time += Time.deltaTime;
            if (left)
            {
                targetScale.x = Mathf.Lerp(0, 1, time / 0.15f);
            }
            else
            {
                targetScale.y = Mathf.Lerp(0, 1, time / 0.15f);
            }
            transform.localScale = targetScale;
            yield return null;
        }
        // Snaps to full scale, because the last Lerp step can stop just short of 1.
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Orders cards by world z, with the smaller z first.
    /// </summary>
    public class StackComparer : Object, IComparer<Card>
    {
        public int Compare(Card x, Card y)
        {
            if (x.transform.position.z < y.transform.position.z) { return -1; }
            if (x.transform.position.z > y.transform.position.z) { return 1; }
            return 0;
        }
    }

    /// <summary>
    /// Returns -1, 0 or 1 at random, because the integer Range excludes 2.
    /// </summary>
    public class RandomComparer : Object, IComparer<Card>
    {
        public int Compare(Card x, Card y)
        {
            return Random.Range(-1, 2);
        }
    }
}
