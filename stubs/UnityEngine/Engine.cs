// Stand-in for Unity, written for these scripts: logging, screen, the stand-in keyboard,
// resources, attributes, rendering and audio components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>Gizmos draw in the editor's scene view only, which is not here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
    }

    public static class Screen
    {
        private static Rect? safe;

        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;

        /// <summary>The whole screen unless set.</summary>
        public static Rect safeArea
        {
            get => safe ?? new Rect(0f, 0f, width, height);
            set => safe = value;
        }
    }

    public enum KeyCode
    {
        J,
        K,
        LeftShift,
    }

    /// <summary>The stand-in keyboard: a caller holds an axis, or presses a key for the next frame
    /// only.</summary>
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static void SetAxis(string axisName, float value) => axes[axisName] = Mathf.Clamp(value, -1f, 1f);
        public static void PressKey(KeyCode key) => pressed.Add(key);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => Math.Sign(GetAxis(axisName));
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }

        internal static void Clear()
        {
            axes.Clear();
            pressed.Clear();
            down.Clear();
        }
    }

    public static class Resources
    {
        /// <summary>The art is missing, so every asset is a blank placeholder named by its path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            return asset;
        }

        /// <summary>Every live object of the type, inactive ones and prefabs included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Scene.objects.Cast<T>().ToArray();
            return Scene.objects.SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer { }

    public class Animator : Behaviour { }

    public class Canvas : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public ShapeModule shape => new ShapeModule(this);

        private Vector3 shapeRotation;

        /// <summary>A view of the system's shape: setting it changes the system.</summary>
        public struct ShapeModule
        {
            private readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public Vector3 rotation
            {
                get => system.shapeRotation;
                set => system.shapeRotation = value;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays in real time, so a clip runs on while the game is paused.</summary>
    public class AudioSource : Behaviour
    {
        private float playedFor;
        private bool playing;
        private float oneShotsLeft;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public bool isPlaying => playing || oneShotsLeft > 0f;

        public void Play()
        {
            playing = clip != null;
            playedFor = 0f;
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShotsLeft = Math.Max(oneShotsLeft, clip.length);
        }

        private void Update()
        {
            playedFor += Time.unscaledDeltaTime;
            if (playing && !loop && (clip == null || playedFor >= clip.length)) playing = false;
            oneShotsLeft -= Time.unscaledDeltaTime;
        }
    }
}
