/*
 * Adds an asset menu entry for an asset holding a list of Cards.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName ="New Static Deck", menuName ="Static Deck")]
public class StaticDeck : ScriptableObject
{
    public List<Card> Deck;
}
