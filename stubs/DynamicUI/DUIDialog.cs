// Stand-in for DynamicUI (an outside UI package, not in this repo): DUIDialog, the in-game message
// panel. Open shows it with the message in its Text child; Close (the scene wires its OK button
// to it) hides it and runs the callback given to Open.
using UnityEngine;
using UnityEngine.UI;

namespace DynamicUI
{
    public class DUIDialog : DUIPanel
    {
        static DUIDialog s_instance;
        System.Action m_onClose;

        public static DUIDialog instance { get { return s_instance; } }

        /// <summary>Registers the dialog and starts it closed.</summary>
        void Awake()
        {
            s_instance = this;
            gameObject.SetActive(false);
        }

        public void Open(string message)
        {
            Open(message, null);
        }

        public void Open(string message, System.Action onClose)
        {
            m_onClose = onClose;
            Text text = GetComponentInChildren<Text>(true);
            if (text != null)
                text.text = message;
            System.Console.Out.WriteLine("[Dialog] " + message);
            Show();
        }

        public void Close()
        {
            Hide();
            System.Action onClose = m_onClose;
            m_onClose = null;
            if (onClose != null)
                onClose();
        }
    }
}
