// Stand-in for the Unity engine: display, quality, audio, sprites, animator, events, UI and
// TextMesh Pro components, and the attributes the scripts use. Nothing is drawn or heard; each
// keeps the values the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plain fields and dictionaries hold what the scripts set, and the getters hand it back
    /// unchanged, with no effect beyond that.
    /// </summary>
    public struct Resolution
    {
        public int width, height;
    }

    // The stand-in display offers three resolutions.
    public static class Screen
    {
        public static Resolution[] resolutions = {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };
        public static bool fullScreen = true;
        public static Resolution currentResolution = resolutions[2];

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Play marks the source as playing for the rest of the clip, at least to the frame's end.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        double playedAt = double.NegativeInfinity;

        public bool isPlaying => Time.now - playedAt <= (clip != null ? clip.length : 0) + 1e-6;
        public void Play() => playedAt = Time.now;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
        public int sortingOrder;
    }

    // A store of parameters; it plays no clips.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped, unlike Unity, whose RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToList().ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => listeners.ToList().ForEach(l => l(arg0));
    }

    static class ListExtensions
    {
        public static List<T> ToList<T>(this List<T> list) => new List<T>(list);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Always reports success in this stub, unlike Unity, which returns false when the name is
        /// not an exposed mixer parameter.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        int current;

        // Kept within the options it has; with none, the value stays as it is.
        public int value
        {
            get => current;
            // Setting the value neither refreshes the caption nor raises a change event in this
            // stub, unlike TextMesh Pro, whose setter does both.
            set => current = options.Count == 0 ? current : Mathf.Clamp(value, 0, options.Count - 1);
        }

        public string captionText { get; private set; } = "";

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void AddOptions(List<string> texts) => texts.ForEach(t => options.Add(new OptionData(t)));
        public void RefreshShownValue() => captionText = options.Count > current ? options[current].text : "";
    }
}
