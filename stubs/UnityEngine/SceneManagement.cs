// Stand-in for Unity's scene management: scenes are loaded and unloaded by name, one frame after the
// call, as the engine does. A scene's objects come from the builder the host registers for its name:
// built inactive, then activated. A scene holds its root objects, and children go with their root.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public enum UnloadSceneOptions { UnloadAllEmbeddedSceneObjects }

    internal sealed class SceneData
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool activated;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
    }

    public static class SceneManager
    {
        /// <summary>Host: the builder of each scene, by name.</summary>
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

        internal static readonly SceneData dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", activated = true };
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<(AsyncOperation, Action)> pending = new List<(AsyncOperation, Action)>();
        static SceneData active;
        static SceneData building;

        /// <summary>Host: the names of the loaded scenes, in load order.</summary>
        public static List<string> LoadedSceneNames { get { return loaded.ConvertAll(s => s.name); } }

        internal static SceneData SceneForNewObjects()
        {
            if (building != null) return building;
            if (active == null)
            {
                active = new SceneData { name = "Untitled", activated = true };
                loaded.Add(active);
            }
            return active;
        }

        internal static List<T> AllComponents<T>()
        {
            List<T> result = new List<T>();
            List<SceneData> scenes = new List<SceneData>(loaded) { dontDestroyOnLoad };
            foreach (SceneData s in scenes)
                foreach (GameObject root in s.roots.ToArray())
                    result.AddRange(root.GetComponentsInChildren<T>());
            return result;
        }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(() => Load(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            return Queue(() => Unload(scene.data));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
        {
            return Queue(() => Unload(loaded.Find(s => s.name == sceneName)));
        }

        public static Scene GetActiveScene() { return new Scene(active); }

        public static Scene GetSceneByName(string name) { return new Scene(loaded.Find(s => s.name == name)); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !loaded.Contains(scene.data)) return false;
            active = scene.data;
            return true;
        }

        static AsyncOperation Queue(Action action)
        {
            AsyncOperation op = new AsyncOperation();
            pending.Add((op, action));
            return op;
        }

        internal static void ProcessPending()
        {
            (AsyncOperation, Action)[] now = pending.ToArray();
            pending.Clear();
            foreach ((AsyncOperation op, Action action) in now)
            {
                action();
                op.isDone = true;
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (!Builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder has that name.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray()) Unload(s);
                Time.LevelLoaded();
            }
            SceneData scene = new SceneData { name = name };
            loaded.Add(scene);
            building = scene;
            try
            {
                build();
            }
            finally
            {
                building = null;
            }
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            scene.activated = true;
            foreach (GameObject root in scene.roots.ToArray()) Engine.ActiveChanged(root, false);
        }

        static void Unload(SceneData scene)
        {
            if (scene == null || !loaded.Contains(scene)) return;
            foreach (GameObject root in scene.roots.ToArray()) Engine.DestroyNow(root);
            scene.activated = false;
            loaded.Remove(scene);
            if (active == scene) active = loaded.Count > 0 ? loaded[0] : null;
        }

        internal static void UnloadAll()
        {
            pending.Clear();
            foreach (SceneData s in loaded.ToArray()) Unload(s);
            foreach (GameObject root in dontDestroyOnLoad.roots.ToArray()) Engine.DestroyNow(root);
            active = null;
        }
    }
}
