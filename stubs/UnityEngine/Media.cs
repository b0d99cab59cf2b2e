// Stand-in for Unity's rendering, audio and platform classes: Camera, Material, Shader, textures,
// Graphics.Blit (draws nothing), SpriteRenderer, LineRenderer, AudioSource, AudioClip,
// AudioSettings, ParticleSystem, WebCamTexture, Cursor, Application and Debug. Nothing is drawn or
// heard: each keeps the state the scripts set that is read back.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        /// <summary>The first enabled camera in the loaded scenes.</summary>
        public static Camera main
        {
            // Unity's Camera.main only looks at enabled cameras tagged MainCamera. This stub takes
            // the first enabled camera of any tag, in the order AllComponents returns them, and
            // gives null when there is none.
            get
            {
                Camera[] all = allCameras;
                return all.Length > 0 ? all[0] : null;
            }
        }

        public static Camera[] allCameras
        {
            get { return SceneManagement.SceneManager.AllComponents<Camera>().FindAll(c => c.enabled).ToArray(); }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity's Shader.Find returns null for a name it cannot find. This stub always returns a
        /// new shader carrying the given name, so an unknown name still yields a non-null shader.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The width and height are discarded here, while Unity's Texture2D keeps them as the
        /// texture's size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class RenderTexture : Texture { }

    public class WebCamTexture : Texture
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader) { name = shader != null ? shader.name : string.Empty; }

        public Texture mainTexture { get; set; }
        /// <summary>
        /// The value is dropped in this stub, whereas Unity's Material stores it. Only values set
        /// through SetVector can be read back here.
        /// </summary>
        public void SetFloat(string propertyName, float value) { }
        public void SetVector(string propertyName, Vector4 value) { vectors[propertyName] = value; }
        public Vector4 GetVector(string propertyName) { return vectors.TryGetValue(propertyName, out Vector4 v) ? v : default; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Sprite : Object
    {
        /// <summary>Host: a blank placeholder sprite.</summary>
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class LineRenderer : Component
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];
        [SerializeField] private Material m_Material;

        public Material material { get { return m_Material; } }

        public int positionCount { set { Array.Resize(ref m_Positions, value); } }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    /// <summary>Components the engine starts when their object first becomes active.</summary>
    internal interface IPlayOnAwake
    {
        void Activated();
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Unity takes this clock from the audio system's processed samples. Here it follows
        /// Time.realTime, the same clock that AudioSource.Play and isPlaying use.
        /// </summary>
        public static double dspTime { get { return Time.realTime; } }
    }

    public class AudioSource : Behaviour, IPlayOnAwake
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] private double playingUntil = -1;
        [NonSerialized] private bool activated;

        public bool isPlaying { get { return clip != null && (loop ? playingUntil >= 0 : Time.realTime < playingUntil); } }

        /// <summary>Lasts the clip's length, or until Stop when it loops.</summary>
        public void Play()
        {
            if (clip == null) return;
            playingUntil = Time.realTime + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
        }

        public void Stop() { playingUntil = -1; }

        void IPlayOnAwake.Activated()
        {
            if (!activated && playOnAwake) Play();
            activated = true;
        }
    }

    public class ParticleSystem : Component, IPlayOnAwake
    {
        public float duration = 1f;
        public bool playOnAwake = true;
        [NonSerialized] private double playingUntil = -1;
        [NonSerialized] private bool activated;

        /// <summary>Plays for its duration of scaled time.</summary>
        public bool isPlaying { get { return Time.scaledTime < playingUntil; } }
        public void Play() { playingUntil = Time.scaledTime + duration; }

        void IPlayOnAwake.Activated()
        {
            if (!activated && playOnAwake) Play();
            activated = true;
        }
    }

    public enum CursorLockMode { None, Locked }

    /// <summary>No pointer is drawn: what the scripts set has nothing to act on.</summary>
    public static class Cursor
    {
        public static bool visible { set { } }
        public static CursorLockMode lockState { set { } }
    }

    public struct Resolution
    {
    }

    public static class Application
    {
        /// <summary>The folder in PERSISTENT_DATA_PATH, else one under the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "RadicalSolitaire");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Host: set once the game asked to quit; the host's run ends.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }
}
