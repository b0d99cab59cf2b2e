/*
 * Adds an asset menu entry for an asset holding an array of CardStack values.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName ="New Static Stack List", menuName ="Stack List")]
public class StaticStackList : ScriptableObject
{
    public CardStack[] Stacks;
}
