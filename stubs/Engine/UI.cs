// Stand-in for the Unity engine's events and UI components (Text, Image, Button, InputField,
// Toggle, Dropdown, CanvasScaler). Nothing is drawn: they keep their state and fire their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Clone();

        /// <summary>Points listeners on a copied object's methods at the copy, as Unity does for
        /// the listeners a scene or prefab holds.</summary>
        internal static List<T> Remap<T>(List<T> calls, Func<object, object> map) where T : Delegate
        {
            return calls.ConvertAll(call => call.Target is Object && map(call.Target) != call.Target
                ? (T)Delegate.CreateDelegate(typeof(T), map(call.Target), call.Method) : call);
        }

        internal abstract void Remap(Func<object, object> map);
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke() { foreach (var call in m_Calls.ToArray()) call(); }

        internal override UnityEventBase Clone()
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy.m_Calls = new List<UnityAction>(m_Calls);
            return copy;
        }

        internal override void Remap(Func<object, object> map) { m_Calls = Remap(m_Calls, map); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var call in m_Calls.ToArray()) call(arg0); }

        internal override UnityEventBase Clone()
        {
            var copy = (UnityEvent<T0>)MemberwiseClone();
            copy.m_Calls = new List<UnityAction<T0>>(m_Calls);
            return copy;
        }

        internal override void Remap(Func<object, object> map) { m_Calls = Remap(m_Calls, map); }
    }
}

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        Material m_Material;
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>This graphic's own material, made on first use.</summary>
        public Material material
        {
            // When no material is set, Unity's Graphic returns the shared default material; this
            // stub instead makes a new material, keeps it and gives each graphic its own.
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// This is a plain field. Unity's InputField fires onValueChanged when its text is set;
        /// this stub has no such event, so setting the text notifies nothing.
        /// </summary>
        public string text = string.Empty;
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;

        /// <summary>Setting a new value fires onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public Sprite image;
        }

        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        int m_Value;

        /// <summary>Setting a new value shows that option in the caption and fires onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                // Unity's Dropdown clamps a new value to the range of its options before this
                // check. This stub keeps any value, so an out-of-range value shows an empty
                // caption.
                if (m_Value == value)
                    return;
                m_Value = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = m_Value >= 0 && m_Value < options.Count ? options[m_Value].text : string.Empty;
        }
    }

    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
