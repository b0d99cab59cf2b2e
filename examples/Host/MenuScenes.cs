using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// The scenes around the table: Main (the first scene), Setup, Quote, Title, Credits, the Stats
    /// modal and LeaderBoard. Only the objects and fields their scripts look up.
    /// </summary>
    public static class MenuScenes
    {
        /// <summary>One id for each phoneme RobotTTS's encoder emits.</summary>
        public static readonly string[] Phonemes =
        {
            "ae", "ah", "aw", "ay", "b", "ch", "d", "ee", "eh", "f", "g", "h", "i", "ih", "j", "k", "l", "m",
            "n", "oh", "oo", "ow", "p", "r", "s", "sh", "t", "th", "u", "uh", "un", "v", "w", "y", "z", "zh",
        };

        public static void Register(Dictionary<string, System.Action> builders)
        {
            builders["Main"] = MainScene;
            builders["Setup"] = Setup;
            builders["Quote"] = Quote;
            builders["Title"] = () => Title(false);
            builders["Credits"] = () => Title(true);
            builders["Stats"] = Stats;
            builders["LeaderBoard"] = LeaderBoard;
        }

        static KeyCommand Command(KeyCode key, string description, Settings.Setting setting = Settings.Setting.Null,
            string message = "", string scene = "", string modal = "", string topLevel = "")
        {
            return new KeyCommand
            {
                Key = key, Description = description, Setting = setting, Message = message,
                Scene = scene, SceneModal = modal, SceneTopLevel = topLevel,
            };
        }

        static void MainScene()
        {
            Camera cam = Camera();
            Obj("Settings").Add<Settings>("games", Assets.MiniGames);

            TMP_Text info = Text("InfoBox", string.Empty, null, 0, -4, false);
            GameObject help = Obj("HelpBox", active: false);
            help.Add<HelpBox>("textField", Text("HelpText", string.Empty, help.transform, 0, 2));

            GameObject nav = Obj("Navigation");
            nav.Add<Navigator>();
            nav.Add<Navigation>("titleScene", "Title", "games", Assets.MiniGames, "HelpDialog", help.GetComponent<HelpBox>(), "InfoBox", info);
            nav.Add<KeyCommands>("games", Assets.MiniGames, "commands", new[]
            {
                Command(KeyCode.P, "change the palette", Settings.Setting.Pallette),
                Command(KeyCode.G, "switch bonus games on and off", Settings.Setting.MinigameMask),
                Command(KeyCode.S, "sound and music", Settings.Setting.Sound),
                Command(KeyCode.F, "flashing", Settings.Setting.Flashing, "FLASHING"),
                Command(KeyCode.D, "draw three", Settings.Setting.DrawThree, "DRAW THREE"),
                Command(KeyCode.M, "sticky mouse", Settings.Setting.StickyMouse, "STICKY MOUSE"),
                Command(KeyCode.H, "hints", Settings.Setting.Hints, "HINTS"),
                Command(KeyCode.W, "webcam", Settings.Setting.WebCam, "WEBCAM"),
                Command(KeyCode.T, "back to the title", scene: "Title"),
                Command(KeyCode.I, "your stats", modal: "Stats"),
                Command(KeyCode.R, "restart", topLevel: "Main"),
            });

            GameObject tts = Obj("Voice");
            Source(tts);
            List<RobotTTS.Phoneme> phonemes = new List<RobotTTS.Phoneme>();
            foreach (string id in Phonemes) phonemes.Add(new RobotTTS.Phoneme { id = id, clip = Clip(id) });
            RobotTTS voice = tts.Add<RobotTTS>("phoneme", phonemes.ToArray());

            GameObject audio = Obj("Audio");
            for (int i = 0; i < 4; i++) Source(Obj("Channel" + i, audio.transform), i == 0 ? Clip("music", 120) : null, i == 0, i == 0);
            audio.Add<Audio>("brickBreak", Clip("brickBreak"), "multiball", Clip("multiball"), "ballBounce", Clip("ballBounce"),
                "paddleBounce", Clip("paddleBounce"), "cardPickUp", new[] { Clip("cardPickUp") }, "cardPlace", Clip("cardPlace"),
                "cardPlaceFail", Clip("cardPlaceFail"), "cardFlip", new[] { Clip("cardFlip0"), Clip("cardFlip1") },
                "cardReturn", new[] { Clip("cardReturn") }, "getRad", Clip("getRad"), "getUnrad", Clip("getUnrad"),
                "mechWhirr", Clip("mechWhirr"), "tts", voice);

            GameObject caption = Obj("Caption", null, 0, -3);
            caption.AddComponent<TMP_Text>();
            caption.AddComponent<CaptionText>();

            Transform prefabs = Prefabs();
            GameObject boom = Obj("BrickBreakEffect", prefabs);
            boom.AddComponent<ParticleSystem>();
            boom.AddComponent<SelfCleaningParticleSystem>();
            Obj("Effects").Add<ArenaEffects>("pf_brickBreakEffect", boom.transform);

            GameObject music = Obj("Music");
            List<MusicGeneratorTrigger> tracks = new List<MusicGeneratorTrigger>();
            bool[][] patterns =
            {
                new[] { true, false, false, false, true, false, false, false },
                new[] { false, false, true, false, false, false, true, false },
                new[] { true, true, false, true, false, true, true, false },
            };
            for (int i = 0; i < patterns.Length; i++)
            {
                GameObject track = Obj("Track" + i, music.transform);
                Source(track, Clip("drum" + i));
                tracks.Add(track.Add<MusicGeneratorTrigger>("Play", patterns[i], "Pitched", i == 2, "Chance", i == 2 ? 0.8f : 1f));
            }
            MusicGenerator generator = music.Add<MusicGenerator>("playback", tracks.ToArray(), "BPM", 120, "volume", 0.5f);

            Obj("WebCamCapture").Add<WebCamCapture>("Webcam", Assets.StaticWebcam);
            GameObject line = Obj("WebCamView", null, 0, 0, 1);
            line.Add<LineRenderer>("m_Material", new Material(Shader.Find("Sprites")) { mainTexture = new Texture2D(4, 4) });
            line.Add<WebCam>("webcam", Assets.StaticWebcam);

            Obj("Sentinals").Add<GameSettingsSentinal>("sentinalSettings", new[]
            {
                new GameSettingsSentinal.Sentinal { component = audio.GetComponent<Audio>(), setting = Settings.Setting.Sound },
                new GameSettingsSentinal.Sentinal { component = generator, setting = Settings.Setting.Music },
            });
            Obj("HideCaption").Add<HideOnKeyDown>("key", KeyCode.Tab, "objects", new[] { caption });
            Obj("SteamManager").AddComponent<SteamManager>();
        }

        static SetUp.SetUpStep Step(SetUp.SetUpStep.SetUpStepCode code, string prompt, Settings.Setting setting = Settings.Setting.Null)
        {
            return new SetUp.SetUpStep { Code = code, Prompt = prompt, TTSPrompt = prompt, Setting = setting };
        }

        static void Setup()
        {
            Camera();
            GameObject pattern = Obj("TestPattern", active: false);
            for (int i = 0; i < 7; i++) Obj("Bar" + i, pattern.transform, i - 3).AddComponent<SpriteRenderer>();
            GameObject console = Obj("Console");
            console.AddComponent<TMP_Text>();
            console.AddComponent<ConsoleEmu>();
            console.AddComponent<Navigator>();
            console.Add<SetUp>("TestPattern", pattern, "steps", new[]
            {
                Step(SetUp.SetUpStep.SetUpStepCode.NAME, "What is your name?"),
                Step(SetUp.SetUpStep.SetUpStepCode.NAME_CONF, "Is {0} right? Y/N"),
                Step(SetUp.SetUpStep.SetUpStepCode.SETTING, "Do you want flashing effects? Y/N", Settings.Setting.Flashing),
                Step(SetUp.SetUpStep.SetUpStepCode.SETTING, "Draw three cards at a time? Y/N", Settings.Setting.DrawThree),
                Step(SetUp.SetUpStep.SetUpStepCode.SETTING, "Sticky mouse, click to pick up and click to drop? Y/N", Settings.Setting.StickyMouse),
                Step(SetUp.SetUpStep.SetUpStepCode.SETTING, "Show hints? Y/N", Settings.Setting.Hints),
                Step(SetUp.SetUpStep.SetUpStepCode.PALETTE, "Can you see all seven colours? Press return"),
                Step(SetUp.SetUpStep.SetUpStepCode.DONE, "All set {0}! Press return to play"),
            });
        }

        static void Quote()
        {
            GameObject quote = Obj("Quote");
            quote.Add<Quote>("quotes", new[]
            {
                "Every card|has its place",
                "Deal with it|one card at a time",
                "Stay radical|and play on",
            }, "display", new[] { Text("Quote0", string.Empty, quote.transform, 0, 1), Text("Quote1", string.Empty, quote.transform, 0, -1) });
        }

        static void Title(bool credits)
        {
            GameObject title = Obj(credits ? "Credits" : "Title");
            title.AddComponent<Navigator>();
            if (credits)
            {
                Text("CreditsText", "CREDITS\nCode, art and sound by the radical team", title.transform, 0, 2);
                title.Add<TitleScreen>("credits", true);
                return;
            }
            Text("TitleText", "RADICAL SOLITAIRE", title.transform, 0, 3).gameObject.Add<AnimateSin>("play", new Vector2(0, 0.3f), "speed", 2f);
            Text("PlayText", "FIRE TO PLAY  SPACE FOR SCORES  ESCAPE TO QUIT", title.transform, 0, -3);
            GameObject walls = Obj("Walls", title.transform);
            Box(walls, 1, 11, true, -8);
            Box(walls, 1, 11, true, 8);
            Box(walls, 18, 1, true, 0, 4.5f);
            Box(walls, 18, 1, true, 0, -4.5f);
            GameObject ball = Obj("Ball", title.transform);
            ball.Add<Rigidbody2D>("isKinematic", true);
            ball.Add<CircleCollider2D>("radius", 0.25f, "isTrigger", true);
            title.Add<TitleScreen>("ball", ball.AddComponent<PongBall>());
        }

        static void Stats()
        {
            GameObject stats = Obj("Stats");
            stats.AddComponent<Navigator>();
            TMP_Text text = stats.AddComponent<TMP_Text>();
            text.text = "{0} game{3} won\n{1} game{4} lost\n{2} hours played";
            stats.AddComponent<StatsDisplay>();
        }

        /// <summary>The boards in turn, the time board first; any of Title's inputs goes back.</summary>
        static void LeaderBoard()
        {
            GameObject board = Obj("LeaderBoard");
            board.AddComponent<Navigator>();
            board.Add<TitleScreen>("credits", true);
            TMP_Text heading = Text("Heading", string.Empty, board.transform, 0, 4);
            TMP_Text[] scores = new TMP_Text[5];
            for (int i = 0; i < scores.Length; i++) scores[i] = Text("Score" + i, string.Empty, board.transform, 0, 2 - i, false);
            board.Add<LeaderBoard>("Heading", heading, "ScoreDisplay", scores,
                "tableId", new[] { "Time", "Wins", "Games", "Balls" },
                "tableName", new[] { "HOURS PLAYED", "GAMES WON", "GAMES PLAYED", "BALLS LOST" });
        }
    }
}
