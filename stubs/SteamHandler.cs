// Stand-in for the Steam leaderboards and overlay. Steam can't be had here: the scores uploaded are
// kept, the best per board and user, in a file in Application.persistentDataPath, and results reach
// their listeners on the next frame, from SteamManager.Update, as Steam's callbacks do.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class SteamHandler
{
    private const string BOARDS_FILE = "steam_leaderboards.txt";

    public class LeaderboardEntry
    {
        public string Name;
        public uint Score;
        public uint Rank;
    }

    public delegate void PausedHandler(bool paused);
    public static event PausedHandler OnPaused;

    public delegate void LeaderboardHandler(List<LeaderboardEntry> entries);
    public static event LeaderboardHandler OnLeaderboardRetrieved;

    private static readonly List<Action> callbacks = new List<Action>();
    private static bool overlayOpen;

    private static string BoardsPath { get { return Path.Combine(Application.persistentDataPath, BOARDS_FILE); } }

    /// <summary>
    /// Asks for a board's entries, highest score first, ranked from 1; false when Steam is not
    /// initialized.
    /// </summary>
    public static bool getHighScores(string board, bool friendsOnly)
    {
        if (!SteamManager.Initialized)
            return false;
        List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
        foreach (KeyValuePair<(string, string), uint> kvp in ReadBoards())
        {
            if (kvp.Key.Item1 == board)
                entries.Add(new LeaderboardEntry { Name = kvp.Key.Item2, Score = kvp.Value });
        }
        entries.Sort((a, b) => b.Score.CompareTo(a.Score));
        for (int i = 0; i < entries.Count; i++)
            entries[i].Rank = (uint)(i + 1);
        callbacks.Add(() => OnLeaderboardRetrieved?.Invoke(entries));
        return true;
    }

    /// <summary>
    /// Keeps a user's score on a board when it beats the one kept; false when Steam is not
    /// initialized.
    /// </summary>
    public static bool uploadScore(string board, int score, string user)
    {
        if (!SteamManager.Initialized)
            return false;
        Dictionary<(string, string), uint> boards = ReadBoards();
        uint value = (uint)Math.Max(score, 0);
        if (boards.TryGetValue((board, user), out uint best) && best >= value)
            return true;
        boards[(board, user)] = value;
        List<string> lines = new List<string>();
        foreach (KeyValuePair<(string, string), uint> kvp in boards)
            lines.Add(kvp.Key.Item1 + "\t" + kvp.Key.Item2 + "\t" + kvp.Value);
        File.WriteAllLines(BoardsPath, lines);
        return true;
    }

    /// <summary>Host: opens or closes the overlay, which raises OnPaused.</summary>
    public static void ToggleOverlay()
    {
        overlayOpen = !overlayOpen;
        OnPaused?.Invoke(overlayOpen);
    }

    internal static void RunCallbacks()
    {
        Action[] now = callbacks.ToArray();
        callbacks.Clear();
        foreach (Action callback in now)
            callback();
    }

    private static Dictionary<(string, string), uint> ReadBoards()
    {
        Dictionary<(string, string), uint> boards = new Dictionary<(string, string), uint>();
        if (File.Exists(BoardsPath))
        {
            foreach (string line in File.ReadAllLines(BoardsPath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3 && uint.TryParse(parts[2], out uint score))
                    boards[(parts[0], parts[1])] = score;
            }
        }
        return boards;
    }
}
