/*
 * Checks how Settings starts from an empty or prepared save folder: its defaults, the shuffled
 * minigame order, and reading back what SaveOptions wrote. Awaken builds the component on an
 * inactive object and sets its games field to the shared minigame list before activating it.
 * Forget destroys the component and runs a frame, so the next Awaken starts alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SettingsTests : GameTest
    {
        static Settings Awaken()
        {
            GameObject go = new GameObject("Settings");
            go.SetActive(false);
            go.Add<Settings>("games", Assets.MiniGames);
            go.SetActive(true);
            return go.GetComponent<Settings>();
        }

        static void Forget(Settings s)
        {
            Object.Destroy(s.gameObject);
            // Unity defers Destroy to the end of the frame, so one frame is run to finish it.
            Engine.Frame();
        }

        [Fact]
        public void DefaultsShuffleSaveAndReadBack()
        {
            Settings first = Awaken();
            Assert.Equal(1f, Settings.CheckSetting(Settings.Setting.Flashing));
            Assert.Equal(20f, Settings.CheckSetting(Settings.Setting.MouseSense));
            Assert.False(Settings.CheckSettingBool(Settings.Setting.FirstTime));
            Assert.Equal("FRED", Settings.CheckString(Settings.StringSetting.PlayerName));
            string[] order = (string[])Assets.MiniGames.gameScenes.Clone();
            Assert.NotEqual(Assets.GameScenes, order);
            Assert.Equal(Assets.GameScenes.OrderBy(s => s), order.OrderBy(s => s));

            Settings.SetSetting(Settings.Setting.Wins, 4f);
            Settings.SetString(Settings.StringSetting.PlayerName, "BOB");
            Settings.SaveOptions();
            Forget(first);
            // The order is reset to the unshuffled list, so a matching order after the next Awaken
            // can only come from the save.
            Assets.MiniGames.gameScenes = (string[])Assets.GameScenes.Clone();

            Awaken();
            Assert.Equal(4f, Settings.CheckSetting(Settings.Setting.Wins));
            Assert.Equal("BOB", Settings.CheckString(Settings.StringSetting.PlayerName));
            Assert.Equal(order, Assets.MiniGames.gameScenes);
            NoErrors();
        }

        [Fact]
        public void AStoredOrderOfTheWrongLengthIsReshuffledAndTheMaskCleared()
        {
            Save(new Dictionary<Settings.Setting, float> { [Settings.Setting.MinigameMask] = 5f });
            using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(SaveFolder, "sradsol.games"))))
            {
                // Only two names are stored where ten scenes exist. The stored order is refused,
                // all ten are reshuffled, and the mask drops to 0.
                w.Write(2);
                w.Write("Pong");
                w.Write("Mines");
            }
            Awaken();
            Assert.Equal(0f, Settings.CheckSetting(Settings.Setting.MinigameMask));
            Assert.Equal(10, Assets.MiniGames.gameScenes.Length);
            Assert.Equal(Assets.GameScenes.OrderBy(s => s), Assets.MiniGames.gameScenes.OrderBy(s => s));
            // The name still comes from the separate string save.
            Assert.Equal("ACE", Settings.CheckString(Settings.StringSetting.PlayerName));
            NoErrors();
        }
    }
}
