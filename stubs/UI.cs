/*
 * Stand-in for the Unity UI, events, event system, TextMeshPro and Localization packages: the
 * members that the game's scripts call. Nothing is drawn; the host reads the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        event UnityAction listeners;
        public void AddListener(UnityAction call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T>
    {
        event UnityAction<T> listeners;
        public void AddListener(UnityAction<T> call) => listeners += call;
        public void Invoke(T arg) => listeners?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Component
    {
        float min, max = 1f, current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }

        // Kept between minValue and maxValue; a change fires onValueChanged.
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Component
    {
        int current;
        public List<string> options = new List<string>();
        public string captionText = "";
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public void ClearOptions() => options.Clear();
        /// <summary>
        /// AddOptions leaves captionText unchanged in this stub, while Unity's Dropdown refreshes
        /// the shown value after adding options.
        /// </summary>
        public void AddOptions(List<string> items) => options.AddRange(items);
        public void RefreshShownValue() => captionText = current >= 0 && current < options.Count ? options[current] : "";

        public int value
        {
            get => current;
            set
            {
                // This stub stores any index without a range check, so captionText turns empty for
                // an index outside options; Unity's Dropdown clamps the value to the option
                // indices.
                if (value == current) return;
                current = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject;

        void Awake() => current = this;

        // True in a frame whose click the host gave on a UI control.
        public bool IsPointerOverGameObject() => EngineHost.pointerOverUI;
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    // Its value is -1 while a dropdown with a placeholder has no choice.
    public class TMP_Dropdown : UnityEngine.UI.Dropdown { }
}

namespace UnityEngine.Localization
{
    public class Locale
    {
        public string code;
    }

    // A localized string: its entry for each locale code, and the arguments that fill {name}.
    public class LocalizedString
    {
        public Dictionary<string, string> entries = new Dictionary<string, string>();
        public IList<object> Arguments;

        public string GetLocalizedString()
        {
            Locale locale = LocalizationSettings.SelectedLocale;
            if (locale == null || !entries.TryGetValue(locale.code, out string format)) return null;
            return Regex.Replace(format, @"\{(\w+)\}", m => Argument(m.Groups[1].Value) ?? m.Value);
        }

        string Argument(string member) => Arguments?.Select(a =>
            a.GetType().GetProperty(member)?.GetValue(a) ?? a.GetType().GetField(member)?.GetValue(a))
            .FirstOrDefault(v => v != null)?.ToString();
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales = new List<Locale>();
        public Locale GetLocale(string code) => Locales.FirstOrDefault(l => l.code == code);
    }

    public static class LocalizationSettings
    {
        static Locale selected;
        public static LocalesProvider AvailableLocales = new LocalesProvider();
        public static event Action<Locale> SelectedLocaleChanged;

        public static Locale SelectedLocale
        {
            get => selected;
            set
            {
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        internal static void Reset()
        {
            selected = null;
            AvailableLocales = new LocalesProvider();
            SelectedLocaleChanged = null;
        }
    }
}

namespace UnityEngine.Localization.Components
{
    // Hands its string, in the selected locale, on to its label through OnUpdateString.
    public class LocalizeStringEvent : MonoBehaviour
    {
        public LocalizedString StringReference = new LocalizedString();
        public UnityEvent<string> OnUpdateString = new UnityEvent<string>();

        void Awake()
        {
            LocalizationSettings.SelectedLocaleChanged += locale => RefreshString();
            RefreshString();
        }

        public void RefreshString()
        {
            string text = StringReference.GetLocalizedString();
            if (text != null) OnUpdateString.Invoke(text);
        }
    }
}
