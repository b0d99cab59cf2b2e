/*
 * Drives the game's start through its console and scenes: the first-time setup questions, the
 * returning start with its quote and greeting, and the title's credits and quit. Answer and the
 * answered field work together. Each reply waits for console text that is longer than after the
 * last reply and ends in the prompt, so no prompt is answered twice. Saved reads the save file in
 * the layout Save writes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 1 to 3: first-time setup, the returning start, title and credits.</summary>
    public class StartTests : GameTest
    {
        /// <summary>
        /// Console text length just after the last answer; it starts at 0.
        /// </summary>
        int answered;

        static string Console() { return Find<ConsoleEmu>().GetComponent<TMP_Text>().text; }

        /// <summary>Waits for the console's next prompt, then types the answer and Return.</summary>
        void Answer(string text)
        {
            WaitFor(() => Console().Length > answered && Console().EndsWith("> "), 12f);
            Play("type " + text, "key Return");
            answered = Console().Length;
        }

        float Saved(Settings.Setting setting)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(Path.Combine(SaveFolder, "sradsol.rad"))))
            {
                // The layout is a count, then an int key and a float value per entry. A repeated
                // key keeps its last value, and a setting absent from the file throws.
                int count = r.ReadInt32();
                Dictionary<Settings.Setting, float> values = new Dictionary<Settings.Setting, float>();
                for (int i = 0; i < count; i++) values[(Settings.Setting)r.ReadInt32()] = r.ReadSingle();
                return values[setting];
            }
        }

        [Fact]
        public void FirstTimeSetupSavesThePlayerAndLoadsMainAgain()
        {
            Host.Program.Start();
            WaitFor(() => SceneNames().SequenceEqual(new[] { "Setup" }), 1f);
            Answer("fred");
            Answer("n");
            // Answering n to the name check asks for the name again.
            WaitFor(() => Console().EndsWith("Sorry!\n\nWhat is your name?\n\n> "), 12f);
            Answer("bob");
            Answer("maybe");
            // An answer that is neither Y nor N repeats the question, echoed in upper case.
            WaitFor(() => Console().EndsWith("Is BOB right? Y/N\n\n> MAYBE\n\nIs BOB right? Y/N\n\n> "), 12f);
            Answer("y");
            // The four answers after the name is confirmed are checked below through the saved
            // values.
            Answer("n");
            Answer("y");
            Answer("y");
            Answer("n");
            GameObject pattern = Field<GameObject>(Find<SetUp>(), "TestPattern");
            WaitFor(() => pattern.activeSelf, 12f);
            // Two empty answers step past the test pattern.
            Answer("");
            Answer("");
            WaitFor(() => SceneNames().Contains("Quote"), 12f);
            Assert.Equal("BOB", Settings.CheckString(Settings.StringSetting.PlayerName));
            Assert.Equal(1f, Saved(Settings.Setting.FirstTime));
            Assert.Equal(0f, Saved(Settings.Setting.Flashing));
            Assert.Equal(1f, Saved(Settings.Setting.DrawThree));
            Assert.Equal(1f, Saved(Settings.Setting.StickyMouse));
            Assert.Equal(0f, Saved(Settings.Setting.Hints));
            WaitFor(() => SceneNames().Contains("Title"));
            NoErrors();
        }

        [Fact]
        public void ReturningStartShowsAQuoteWelcomesThePlayerThenTitle()
        {
            // Three games played are stored here. The next test stores two and expects no
            // greeting.
            Save(new Dictionary<Settings.Setting, float> { [Settings.Setting.FirstTime] = 1, [Settings.Setting.Games] = 3 }, "ACE");
            Host.Program.Start();
            TMP_Text caption = Find<CaptionText>().GetComponent<TMP_Text>();
            WaitFor(() => SceneNames().Contains("Quote") && Find<Quote>().GetComponentsInChildren<TMP_Text>()[1].text.Length > 0, 2f);
            string[] lines = Find<Quote>().GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
            // The two quote lines, joined, must form one of the three known quotes.
            Assert.Contains(string.Join("|", lines), new[] { "Every card|has its place", "Deal with it|one card at a time", "Stay radical|and play on" });
            WaitFor(() => caption.text == "Welcome back ACE");
            Assert.DoesNotContain("Quote", SceneNames());
            WaitFor(() => SceneNames().Contains("Title"), 2f);
            NoErrors();
        }

        [Fact]
        public void TheGreetingWaitsForAThirdGame()
        {
            Save(new Dictionary<Settings.Setting, float> { [Settings.Setting.FirstTime] = 1, [Settings.Setting.Games] = 2 }, "ACE");
            Host.Program.Start();
            TMP_Text caption = Find<CaptionText>().GetComponent<TMP_Text>();
            bool welcomed = false;
            // |= latches any moment the caption began with Welcome, since the caption can change
            // again before Title loads.
            WaitFor(() => (welcomed |= caption.text.StartsWith("Welcome")) || SceneNames().Contains("Title"));
            Assert.False(welcomed);
        }

        [Fact]
        public void TitleShowsCreditsWithoutSteamAndGoesBackThenQuits()
        {
            // The variable is set only for the start and cleared in finally, so a failure cannot
            // leave it set for later tests.
            System.Environment.SetEnvironmentVariable("NO_STEAM", "1");
            try { StartReturning(new Dictionary<Settings.Setting, float> { [Settings.Setting.Flashing] = 1 }); }
            finally { System.Environment.SetEnvironmentVariable("NO_STEAM", null); }
            int flashes = 0;
            TitleScreen.OnRequsetFlash += () => flashes++;
            WaitFor(() => flashes > 0, 20f);

            Play("key Space");
            WaitFor(() => SceneNames().Contains("Credits") && !SceneNames().Contains("Title"), 3f);
            Play("wait 1", "button Fire1");
            WaitFor(() => SceneNames().Contains("Title") && !SceneNames().Contains("Credits"), 3f);
            Assert.False(Application.quitRequested);
            Play("wait 1", "key Escape", "wait 0.1");
            Assert.True(Application.quitRequested);
            NoErrors();
        }
    }
}
