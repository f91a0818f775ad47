// Stand-in for DynamicUI (an outside UI package, not in this repo): DUIPanel, a UI panel that is
// shown and hidden by activating and deactivating its object (no animation here).
using UnityEngine;

namespace DynamicUI
{
    public class DUIPanel : MonoBehaviour
    {
        DUICanvas m_parentCanvas;

        public DUICanvas parentCanvas { get { return m_parentCanvas; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public bool isVisible { get { return gameObject.activeSelf; } }

        /// <summary>Hands on to Init(DUICanvas) with the canvas the panel sits in.</summary>
        public virtual void Init()
        {
            Init(GetComponentInParent<DUICanvas>());
        }

        public virtual void Init(DUICanvas canvas)
        {
            m_parentCanvas = canvas;
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ShowWithAnimation()
        {
            Show();
        }

        public void HideWithAnimation()
        {
            Hide();
        }
    }
}
