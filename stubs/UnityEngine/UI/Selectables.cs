// Stand-in for Unity's UI controls (UnityEngine.UI Selectable, Button, Toggle, ToggleGroup, InputField).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Button and Toggle act on OnPointerClick only while active and interactable; there is no
    /// navigation, selection state or transition visuals.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        protected virtual void Awake() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        // As Unity: false if this or an enabled CanvasGroup on it or above it is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            // This walks up to the root, whereas Unity stops above a CanvasGroup that has
            // ignoreParentGroups set.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any click counts here; Unity's Button ignores clicks that are not made with the left
            // button.
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.toggles.Remove(this);
                }
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.toggles.Add(this);
                    if (m_IsOn)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
            }
        }

        // Raises onValueChanged only when the value changes; in a group that forbids none on, the last one stays on.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                    && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                // When a group forces the toggle back on, no event is raised here, while Unity
                // still raises onValueChanged(true).
                if (m_IsOn == value)
                {
                    onValueChanged.Invoke(m_IsOn);
                }
            }
        }

        protected virtual void OnEnable()
        {
            if (m_Group != null && !m_Group.toggles.Contains(this))
            {
                m_Group.toggles.Add(this);
            }
        }

        protected virtual void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.toggles.Remove(this);
            }
        }

        // A click flips it (in a group that forbids none on, clicking the one that is on keeps it on).
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private List<Toggle> m_Toggles;

        internal List<Toggle> toggles => m_Toggles ??= new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle t in toggles.ToArray())
            {
                if (t != on)
                {
                    t.isOn = false;
                }
            }
        }

        internal bool AnyTogglesOn()
        {
            return toggles.Exists(t => t.isOn);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
