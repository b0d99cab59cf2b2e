using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test is a new run of the engine with its own empty save folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string SaveFolder;

        protected GameTest()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "radical-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
            Engine.Reset();
            Assets.Reset();
            UnityEngine.Random.InitState(7);
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(SaveFolder, true);
        }

        /// <summary>A save as Settings writes it: a count, then a key and a value for each entry.</summary>
        protected void Save(Dictionary<Settings.Setting, float> settings, string name = "ACE")
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(SaveFolder, "sradsol.rad"))))
            {
                w.Write(settings.Count);
                foreach (KeyValuePair<Settings.Setting, float> kvp in settings)
                {
                    w.Write((int)kvp.Key);
                    w.Write(kvp.Value);
                }
            }
            using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(SaveFolder, "sradsol.srad"))))
            {
                w.Write(1);
                w.Write((int)Settings.StringSetting.PlayerName);
                w.Write(name);
            }
        }

        /// <summary>Commands as the start reads them from standard input, one a line.</summary>
        protected static string Play(params string[] commands)
        {
            StringWriter output = new StringWriter();
            foreach (string line in commands) Program.Execute(line, output);
            return output.ToString();
        }

        /// <summary>The start, for a returning player: Main loads, the quote plays, Title shows.</summary>
        protected void StartReturning(Dictionary<Settings.Setting, float> settings = null, string name = "ACE")
        {
            settings = settings ?? new Dictionary<Settings.Setting, float>();
            settings[Settings.Setting.FirstTime] = 1;
            Save(settings, name);
            Program.Start();
            Play("wait 9");
            Assert.Contains("Title", SceneNames());
        }

        protected static List<string> SceneNames() { return UnityEngine.SceneManagement.SceneManager.LoadedSceneNames; }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            T[] all = UnityEngine.Object.FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Runs frames until the condition holds, at most the seconds given.</summary>
        protected static void WaitFor(Func<bool> condition, float seconds = 10f)
        {
            for (float t = 0; t < seconds && !condition(); t += Engine.FrameSeconds) Engine.Frame();
            Assert.True(condition(), "waited " + seconds + " s");
        }

        /// <summary>A private field of a component, as a test reads the state it can't see.</summary>
        protected static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        protected static string Info() { return Field<TMPro.TMP_Text>(Find<Navigation>(), "InfoBox").text; }

        protected static void NoErrors() { Assert.Empty(Engine.Errors); }
    }
}
