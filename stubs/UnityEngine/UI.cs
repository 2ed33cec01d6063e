// Stand-in for Unity's UI, events, event system and TextMeshPro packages, written for these scripts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>The stand-in pointer.</summary>
    public static class EventSystem
    {
        /// <summary>A click on the object: every enabled click handler on it gets it.</summary>
        public static void Click(GameObject target)
        {
            if (!target.activeInHierarchy) return;
            var data = new PointerEventData();
            foreach (Behaviour b in target.components.OfType<Behaviour>().Where(b => b.enabled).ToList())
            {
                if (b is IPointerClickHandler handler) handler.OnPointerClick(data);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public bool interactable { get; set; } = true;
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable) onClick.Invoke();
        }
    }

    public class Slider : MonoBehaviour
    {
        private float current;

        /// <summary>Kept within the slider's range of 0 to 1.</summary>
        public float value
        {
            get => current;
            set => current = Mathf.Clamp01(value);
        }
    }
}

namespace TMPro
{
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : UnityEngine.MonoBehaviour
    {
        public int value { get; set; }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing,
    }

    /// <summary>Plays a timeline of the given duration in game time; there are no tracks here to
    /// evaluate.</summary>
    public class PlayableDirector : Behaviour
    {
        public double duration { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; }

        public void Play()
        {
            time = 0;
            state = PlayState.Playing;
        }

        public void Stop()
        {
            time = 0;
            state = PlayState.Paused;
        }

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration) state = PlayState.Paused;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    using System;

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Engine scenes are not here: a scene is built by the code registered for its name.</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>Destroys every object, then builds the named scene.</summary>
        public static void LoadScene(string sceneName)
        {
            PlayerLoop.Reset();
            builders[sceneName]();
        }
    }
}

namespace UnityEngine.U2D.Animation
{
    public class SpriteLibrary : Behaviour { }

    public class SpriteResolver : Behaviour { }
}
