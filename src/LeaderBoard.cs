/*
 * Cycles through several leaderboards fetched by SteamHandler, with tableId and tableName as
 * parallel arrays indexed by tableIndex. Start hides the heading, waits a frame and requests the
 * first table. The retrieval handler copies the entries and starts doDisplay. That coroutine shows
 * the heading, reveals one row every 0.25 s up to the number of ScoreDisplay fields, holds for 5
 * s, then requests the next table. The handler is attached to the static event only while a
 * request is pending.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LeaderBoard : MonoBehaviour
{
    public struct Entry : System.IComparable<Entry>
    {
        public string Name;
        public uint Score;
        public uint Rank;
        public Entry (string Name, uint Score, uint Rank = 0)
        {
            this.Name = Name.Trim ();
            this.Score = Score;
            this.Rank = Rank;
        }
        /// <summary>
        /// Orders higher scores first: when other is 10 and this is 7, the result is 3, so this
        /// entry sorts after.
        /// </summary>
        public int CompareTo (Entry other)
        {
            return (int) other.Score - (int) this.Score;
        }
    }

    [SerializeField]
    private TMP_Text Heading;

    [SerializeField]
    private TMP_Text[] ScoreDisplay;
    [SerializeField]
    private string[] tableId;

    [SerializeField]
    private string[] tableName;

    private int tableIndex = 0;

    private IEnumerator Start ()
    {
        Heading.gameObject.SetActive (false);
        yield return null;
        // Subscribes only when the request was accepted, so a refused request leaves no handler
        // waiting.
        if (SteamHandler.getHighScores (tableId[tableIndex], false))
        {
            SteamHandler.OnLeaderboardRetrieved += SteamHandler_OnLeaderboardRetrieved;
        }
    }

    /// <summary>
    /// A board that goes away while a fetch is pending drops its handler from the static event.
    /// </summary>
    private void OnDisable ()
    {
        SteamHandler.OnLeaderboardRetrieved -= SteamHandler_OnLeaderboardRetrieved;
    }

    private void SteamHandler_OnLeaderboardRetrieved (List<SteamHandler.LeaderboardEntry> entries)
    {
        List<Entry> sorted = new List<Entry> ();

        for (int i = 0; i < entries.Count; i++)
        {
            sorted.Add (new Entry (entries[i].Name, entries[i].Score, entries[i].Rank));
        }

        // Unsubscribes before displaying; doDisplay subscribes again only after requesting the
        // next table.
        SteamHandler.OnLeaderboardRetrieved -= SteamHandler_OnLeaderboardRetrieved;
        StartCoroutine (doDisplay (sorted));
    }
    private IEnumerator doDisplay (List<Entry> displayEntries)
    {
        for (int i = 0; i < ScoreDisplay.Length; i++)
        {
            ScoreDisplay[i].gameObject.SetActive (false);
        }
        Heading.gameObject.SetActive (true);
        Heading.SetText (tableName[tableIndex]);
        yield return new WaitForSeconds (0.25f);
        for (int i = 0; i < ScoreDisplay.Length && i < displayEntries.Count; i++)
        {
            ScoreDisplay[i].gameObject.SetActive (true);
            ScoreDisplay[i].text = formatEntry (i, displayEntries[i]);
            yield return new WaitForSeconds (0.25f);
        }
        yield return new WaitForSeconds (5f);
        // Advances to the next table and wraps; with one table no new request is made and the last
        // board stays shown.
        tableIndex = (tableIndex + 1) % tableId.Length;
        if (tableId.Length > 1 && tableIndex < tableId.Length &&
            SteamHandler.getHighScores (tableId[tableIndex], false))
        {
            SteamHandler.OnLeaderboardRetrieved += SteamHandler_OnLeaderboardRetrieved;
        }
    }

    private string formatEntry (int i, Entry entry)
    {
        if (tableIndex == 0)
            return entry.Name + " ~ " + (entry.Score / 3600.0f).ToString ("0.00") + " hours";
        return entry.Name + " ~ " + entry.Score + ((entry.Score > 1) ? " games" : " game");
    }
}
