/*
 * Checks the leaderboard screen and the overlay pause. Shown reads every text under the board.
 * Boards that hold the uploaded ZED scores show three lines, and those with only the local player
 * show two.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 24 and 26: the leaderboard and the overlay pause.</summary>
    public class SteamTests : GameTest
    {
        static string[] Shown()
        {
            return Find<LeaderBoard>().GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
        }

        [Fact]
        public void SyncedStatsShowOnTheBoardsInTurn()
        {
            StartReturning(new Dictionary<Settings.Setting, float>
            {
                [Settings.Setting.Time] = 1.5f, [Settings.Setting.Wins] = 1, [Settings.Setting.Games] = 7, [Settings.Setting.Balls] = 2,
            });
            // ZED's time upload of 9000 shows as 2.50 hours, that is 9000 / 3600. ACE's stored 1.5
            // shows as 1.50.
            SteamHandler.uploadScore("Time", 9000, "ZED");
            SteamHandler.uploadScore("Wins", 4, "ZED");
            Settings.SynchStats();
            Play("key Space");
            WaitFor(() => Find<LeaderBoard>() != null && Shown().Length == 3, 5f);
            Assert.Equal(new[] { "HOURS PLAYED", "ZED ~ 2.50 hours", "ACE ~ 1.50 hours" }, Shown());
            WaitFor(() => Shown()[0] == "GAMES WON" && Shown().Length == 3, 7f);
            Assert.Equal(new[] { "GAMES WON", "ZED ~ 4 games", "ACE ~ 1 game" }, Shown());
            WaitFor(() => Shown()[0] == "GAMES PLAYED" && Shown().Length == 2, 7f);
            Assert.Equal("ACE ~ 7 games", Shown()[1]);
            WaitFor(() => Shown()[0] == "BALLS LOST" && Shown().Length == 2, 7f);
            Assert.Equal("ACE ~ 2 games", Shown()[1]);
            // The boards cycle in turn and come back to the first.
            WaitFor(() => Shown()[0] == "HOURS PLAYED", 7f);

            Play("button Fire1");
            WaitFor(() => SceneNames().Contains("Title"), 3f);
            NoErrors();
        }

        [Fact]
        public void TheOverlayPausesAndResumes()
        {
            StartReturning();
            // Each overlay command toggles: time stops and the help box appears, then both are
            // undone.
            Play("overlay");
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(Find<HelpBox>());
            Play("overlay");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Find<HelpBox>());
            NoErrors();
        }
    }
}
