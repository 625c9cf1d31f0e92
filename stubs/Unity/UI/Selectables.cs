// Stand-in for UnityEngine.UI Selectable, Button, Slider, InputField and GraphicRaycaster (Unity's UI controls).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Stand-in only: whether a pointer can reach this control (active, enabled,
        /// interactable, and the nearest GraphicRaycaster above it enabled).</summary>
        internal bool Reachable()
        {
            if (!interactable || !isActiveAndEnabled) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var r = t.GetComponent<GraphicRaycaster>();
                if (r != null) return r.enabled;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        /// <summary>Stand-in only: a player's tap. Invokes onClick if the button can be clicked.</summary>
        public bool Click()
        {
            if (!Reachable()) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        /// <summary>
        /// The range is fixed at 0 to 1. Unlike Unity's Slider, this stub has no minValue, maxValue
        /// or wholeNumbers to change it.
        /// </summary>
        float m_MinValue, m_MaxValue = 1, m_Value;
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float value { get => m_Value; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        string m_Text = "";
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
