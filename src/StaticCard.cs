/*
 * Adds an asset menu entry that stores a single Card as a standalone asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="New Static Card", menuName ="Static Card")]
public class StaticCard : ScriptableObject
{
    public Card card;
}
