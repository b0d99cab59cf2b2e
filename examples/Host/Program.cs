using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The start: does the engine's part. It loads Main, then each scene the game names through the
    /// builders, and plays the commands read from standard input, one a line, running frames between
    /// them.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Start();
            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
                Execute(line, Console.Out);
        }

        /// <summary>A new run of the engine, with Main loading on the first frame.</summary>
        public static void Start()
        {
            Engine.Reset();
            Assets.Reset();
            SceneManager.Builders.Clear();
            MenuScenes.Register(SceneManager.Builders);
            GamePlayScene.Register(SceneManager.Builders);
            BonusScenes.Register(SceneManager.Builders);
            BonusScenes.LayerCollisions();
            SceneManager.LoadScene("Main");
            Engine.Frame();
        }

        /// <summary>
        /// wait S | key NAME [S] | type TEXT | button NAME [S] | button NAME down|up | mouse DX DY | show
        /// | call TYPE.METHOD | overlay; # starts a comment.
        /// </summary>
        public static void Execute(string line, TextWriter output)
        {
            int hash = line.IndexOf('#');
            if (hash >= 0) line = line.Substring(0, hash);
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "wait":
                    Engine.Run(Number(args, 0, 0));
                    break;
                case "key":
                    if (args.Length == 0 || !Enum.TryParse(args[0], out KeyCode _))
                        output.WriteLine("no such key: " + rest);
                    else Press(args[0], Number(args, 1, 0));
                    break;
                case "button":
                    if (args.Length == 0) output.WriteLine("which button?");
                    else if (args.Length > 1 && args[1] == "down") { Input.Press(args[0]); Engine.Frame(); }
                    else if (args.Length > 1 && args[1] == "up") { Input.Release(args[0]); Engine.Frame(); }
                    else Press(args[0], Number(args, 1, 0));
                    break;
                case "type":
                    foreach (char c in rest.ToUpperInvariant())
                    {
                        if (c >= 'A' && c <= 'Z') Press(c.ToString(), 0);
                        else if (c >= '0' && c <= '9') Press("Alpha" + c, 0);
                        else if (c == ' ') Press("Space", 0);
                    }
                    break;
                case "mouse":
                    Input.SetAxis("Mouse X", Number(args, 0, 0));
                    Input.SetAxis("Mouse Y", Number(args, 1, 0));
                    Engine.Frame();
                    break;
                case "show":
                    Show(output);
                    break;
                case "call":
                    Call(rest, output);
                    break;
                case "overlay":
                    SteamHandler.ToggleOverlay();
                    Engine.Frame();
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }

        static float Number(string[] args, int index, float fallback)
        {
            if (args.Length > index && float.TryParse(args[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) return v;
            return fallback;
        }

        /// <summary>Down on one frame, held for the seconds given, up on the next frame.</summary>
        static void Press(string name, float seconds)
        {
            Input.Press(name);
            Engine.Run(seconds);
            Input.Release(name);
            Engine.Frame();
        }

        /// <summary>The loaded scenes, then every active text with its position.</summary>
        public static void Show(TextWriter output)
        {
            output.WriteLine("scenes: " + string.Join(", ", SceneManager.LoadedSceneNames));
            foreach (TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            {
                if (!t.enabled || t.text.Length == 0) continue;
                Vector3 p = t.transform.position;
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}) {2}", p.x, p.y, t.text.Replace("\n", " / ")));
            }
        }

        /// <summary>A UI button's click: the public method on the first active component of the type.</summary>
        static void Call(string target, TextWriter output)
        {
            int dot = target.LastIndexOf('.');
            if (dot > 0)
            {
                foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                {
                    if (mb.GetType().Name != target.Substring(0, dot) || !mb.isActiveAndEnabled) continue;
                    MethodInfo m = mb.GetType().GetMethod(target.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes);
                    if (m == null) break;
                    m.Invoke(mb, null);
                    Engine.Frame();
                    return;
                }
            }
            output.WriteLine("nothing to call: " + target);
        }
    }
}
