/*
 * Fills the claw machine with twenty toy cards. The serialized Toy gets the first card, and
 * nineteen copies are spawned within radius 3, with ids cycling through the available cards
 * followed by the minigame's own card.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClawGame : MonoBehaviour
{
    [SerializeField] ClawGameCard Toy;

    Minigame minig;
    // Start is called before the first frame update
    void Start()
    {
        minig = GetComponent<Minigame>();

        List<Card> cards = new List<Card>(minig.AvalableCards);
        cards.Add(minig.Card);

        Toy.Initialze(cards[0].Id);
        for (int i = 1; i < 20; i++)
        {
            Instantiate(Toy, Random.insideUnitCircle * 3, Quaternion.identity, this.transform).Initialze(cards[i % cards.Count].Id);
        }

    } // Start
} // ClawGame
