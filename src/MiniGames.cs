/*
 * Holds the scene names from which minigames are picked.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="New MiniGame List", menuName ="MiniGame List")]
public class MiniGames : ScriptableObject
{
    public string[] gameScenes;
}
