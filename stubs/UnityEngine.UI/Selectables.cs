// Stand-in for UnityEngine.UI controls: Selectable, Button, Toggle, Slider, InputField (and the base it shares with TMP_InputField); state plus UnityEvents, a tap reaches them through IPointerClickHandler.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // interactable and not inside a CanvasGroup that turns interaction off (up to one that ignores parent groups)
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // Unity fades the graphic's alpha instead of enabling or disabling the graphic.
                if (graphic != null) graphic.enabled = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        /// <summary>
        /// No onValueChanged is raised here and the lower bound stays 0; Unity's Slider clamps to
        /// minValue..maxValue and raises onValueChanged.
        /// </summary>
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        // Clamped to 0..maxValue.
        public float value { get { return m_Value; } set { m_Value = Math.Max(0f, Math.Min(m_MaxValue, value)); } }
    }

    // The typed text of InputField and TMP_InputField (all that src reads and sets of them).
    public class InputFieldBase : Selectable
    {
        [SerializeField] protected string m_Text = "";
        /// <summary>
        /// Setting text raises no onValueChanged and applies no character limit or validation,
        /// unlike Unity's InputField.
        /// </summary>
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class InputField : InputFieldBase { }
}
