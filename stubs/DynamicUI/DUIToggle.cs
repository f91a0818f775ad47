// Stand-in for DynamicUI (an outside UI package, not in this repo): DUIToggle, an on/off switch
// that raises onToggleChange with its new state. The host presses it directly through Press().
using UnityEngine;
using UnityEngine.Events;

namespace DynamicUI
{
    public class DUIToggle : MonoBehaviour
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public UnityEvent onClick = new UnityEvent();
        public ToggleEvent onToggleChange = new ToggleEvent();

        [SerializeField] bool m_isOn;

        /// <summary>
        /// The state. Setting it does not raise onToggleChange (only a press does): UIManager.Init
        /// sets the mute toggle before the sound manager is initialized, which a raised change
        /// would reach.
        /// </summary>
        public bool isOn
        {
            get { return m_isOn; }
            set { m_isOn = value; }
        }

        /// <summary>The real toggle caches its on/off graphics here; this one has none.</summary>
        public void Init()
        {
        }

        /// <summary>Sets the state at once (the real toggle skips its switch animation).</summary>
        public void SetStateImmediatedly(bool state)
        {
            m_isOn = state;
        }

        /// <summary>A tap: flips the state, raises onToggleChange with it, then onClick.</summary>
        public void Press()
        {
            m_isOn = !m_isOn;
            onToggleChange.Invoke(m_isOn);
            onClick.Invoke();
        }
    }
}
