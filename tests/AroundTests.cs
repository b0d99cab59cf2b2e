using System.Collections.Generic;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 20, 22, 23, 25 and 27 on the Title screen, and the rules they rest on.</summary>
    public class AroundTests : GameTest
    {
        static Material CameraMaterial() { return Field<Material>(Find<CGACamera>(), "material"); }

        static Vector4 Rgb(Color c) { return new Vector4(c.r, c.g, c.b); }

        [Fact]
        public void HotkeysPauseStepThePaletteToggleListGamesAndOpenTheModal()
        {
            StartReturning();
            Play("key F1");
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("[P] change the palette", Find<HelpBox>().GetComponentInChildren<TMP_Text>().text);
            Assert.Equal("press f1 to resume", Info());
            Play("key F1");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Find<HelpBox>());

            Play("key P");
            Assert.Equal("RED GREEN", Info());
            Assert.Equal(1f, Settings.CheckSetting(Settings.Setting.Pallette));
            Play("key D");
            Assert.Equal("DRAW THREE OFF", Info());
            Play("key S");
            Assert.Equal("SOUNDS OFF\nMUSIC OFF", Info());

            Play("key G");
            string games = Find<HelpBox>().GetComponentInChildren<TMP_Text>().text;
            Assert.StartsWith("[F2] " + Assets.MiniGames.gameScenes[0] + " (  ON )\n", games);
            Play("key F3");
            Assert.Contains("[F3] " + Assets.MiniGames.gameScenes[1] + " ( OFF )", Find<HelpBox>().GetComponentInChildren<TMP_Text>().text);
            Assert.Equal(2f, Settings.CheckSetting(Settings.Setting.MinigameMask));
            Play("key F1");
            Assert.Contains("[F1] Show/hide this screen", Find<HelpBox>().GetComponentInChildren<TMP_Text>().text);
            Play("key F1");
            Assert.Equal(1f, Time.timeScale);

            Play("key UpArrow 0.5");
            Assert.Equal("CURSOR SPEED: 21.5", Info());
            Play("key DownArrow 1");
            Assert.Equal("CURSOR SPEED: 18.5", Info());

            Play("key I", "wait 0.5");
            Assert.Contains("Stats", SceneNames());
            Assert.Equal(0f, Time.timeScale);
            Play("call Navigator.CloseModal", "wait 0.5");
            Assert.DoesNotContain("Stats", SceneNames());
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void HotkeyRules()
        {
            StartReturning();
            // Sound and music step through four states.
            List<string> states = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                Play("key S");
                states.Add(Info());
            }
            Assert.Equal(new[] { "SOUNDS OFF\nMUSIC OFF", "SOUNDS ON\nMUSIC OFF", "SOUNDS OFF\nMUSIC ON", "SOUNDS ON\nMUSIC ON" }, states);

            // Only unlocked games can be switched off.
            Play("key G", "key F5");
            Assert.Equal(0f, Settings.CheckSetting(Settings.Setting.MinigameMask));
            Assert.Equal(3, Find<HelpBox>().GetComponentInChildren<TMP_Text>().text.Split('\n').Count(l => l.StartsWith("[F")));
            Play("key F4");
            Assert.Equal(4f, Settings.CheckSetting(Settings.Setting.MinigameMask));

            // The top-level scene key restarts Main with time running.
            Play("key F1", "key R", "wait 0.1");
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("Title", SceneNames());
            NoErrors();
        }

        [Fact]
        public void SpokenLinesReachTheCaptionAsPhonemeClipsAndNavigationFadesTheMusic()
        {
            List<string> spoken = new List<string>();
            RobotTTS.onGlobalSpeak += ph => spoken.Add(ph);
            Save(new Dictionary<Settings.Setting, float> { [Settings.Setting.FirstTime] = 1, [Settings.Setting.Games] = 5 }, "ACE");
            Program.Start();
            AudioSource music = Find<Audio>().GetComponentsInChildren<AudioSource>()[0];
            bool beat = false;
            WaitFor(() => (beat |= Find<MusicGenerator>().GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying)), 3f);

            TMP_Text caption = Find<CaptionText>().GetComponent<TMP_Text>();
            WaitFor(() => caption.text == "Welcome back ACE");
            spoken.Clear();
            int glitches = 0;
            RobotTTS.onGlobalGlitch += () => glitches++;
            AudioSource voice = Find<RobotTTS>().GetComponent<AudioSource>();
            WaitFor(() => voice.clip != null && voice.clip.name == "w");
            WaitFor(() => caption.text == string.Empty, 5f);
            Assert.Equal("w eh l k ah m b ae k ay s", string.Join(" ", spoken.Where(p => p.Length > 0)));
            Assert.Equal(0, glitches);

            Play("wait 1", "key T");
            WaitFor(() => !music.isPlaying, 2f);
            Assert.True(music.volume < 0.1f);
            NoErrors();
        }

        [Fact]
        public void SpeechOfLowerPriorityWaitsAndTheCaptionKeepsTheStrongerLine()
        {
            StartReturning();
            RobotTTS voice = Find<RobotTTS>();
            TMP_Text caption = Find<CaptionText>().GetComponent<TMP_Text>();
            voice.SpeakPh("m-aw-l-t-ee", 1f, 0f, false, 2, "multi");
            voice.SpeakPh("k-ih-n-g", 1f, 0f, false, 1, "king");
            Assert.Equal("king", caption.text);
            voice.SpeakPh("ay-s", 1f, 0f, false, 3, "ace");
            Assert.Equal("king", caption.text);
            Play("wait 1");
            Assert.Equal(string.Empty, caption.text);
            NoErrors();
        }

        [Fact]
        public void PaletteAndBackgroundReachTheCameraMaterialAndFlashesReset()
        {
            StartReturning(new Dictionary<Settings.Setting, float> { [Settings.Setting.Flashing] = 1, [Settings.Setting.Pallette] = 3 });
            Material material = CameraMaterial();
            Assert.Equal(Rgb(Assets.Pallettes[3].Color1), material.GetVector("_Color1"));
            Play("key P");
            Assert.Equal(Rgb(Assets.Pallettes[0].Color1), material.GetVector("_Color1"));

            WaitFor(() => material.GetVector("_BackgroundColor").x + material.GetVector("_BackgroundColor").y + material.GetVector("_BackgroundColor").z > 0, 5f);
            // The reset, unless the ball's next bounce flashes again first.
            WaitFor(() => material.GetVector("_BackgroundColor").Equals(new Vector4(0, 0, 0, 0)) && Find<CGACamera>().rezAdjust == Vector2.one
                && Find<Camera>().clearFlags == CameraClearFlags.SolidColor, 2f);
            NoErrors();
        }

        [Fact]
        public void StatsFillTheModalWithPlurals()
        {
            StartReturning(new Dictionary<Settings.Setting, float> { [Settings.Setting.Wins] = 1, [Settings.Setting.Games] = 3, [Settings.Setting.Time] = 1.5f });
            Play("key I", "wait 0.5");
            Assert.Equal("1 game won\n2 games lost\n1.50 hours played", Find<StatsDisplay>().GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void TheWebcamSettingStartsTheCameraAndSentinelsFollowTheirSettings()
        {
            StartReturning();
            LineRenderer line = Find<WebCam>().GetComponent<LineRenderer>();
            Texture own = line.material.mainTexture;
            Assert.False(Assets.StaticWebcam.WebCamTexture.isPlaying);
            Play("key W");
            Assert.True(Assets.StaticWebcam.WebCamTexture.isPlaying);
            Assert.Same(Assets.StaticWebcam.WebCamTexture, line.material.mainTexture);
            Play("key W");
            Assert.False(Assets.StaticWebcam.WebCamTexture.isPlaying);
            Assert.Same(own, line.material.mainTexture);

            Assert.NotNull(Find<Audio>());
            Play("key S");
            Assert.Null(Find<Audio>());
            Assert.Null(Find<MusicGenerator>());
            Play("key S");
            Assert.NotNull(Find<Audio>());
            NoErrors();
        }
    }
}
