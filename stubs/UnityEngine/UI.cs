// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems; part of Unity, not
// rebuilt here): graphics (colour, fades), Text, Image, buttons, the grid layout, canvas groups, UnityEvent,
// and the event system, which delivers presses to active, enabled elements while its own object is active.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        float m_fadeFrom, m_fadeTo, m_fadeTime, m_fadeDuration;
        bool m_fadeUnscaled;

        public Color color { get; set; } = Color.white;

        // The alpha the canvas renderer draws with (CrossFadeAlpha moves it).
        internal float alpha { get; private set; } = 1f;

        public RectTransform rectTransform =>
            transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform));

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            m_fadeFrom = this.alpha;
            m_fadeTo = alpha;
            m_fadeTime = 0f;
            m_fadeDuration = duration;
            m_fadeUnscaled = ignoreTimeScale;
            if (duration <= 0f) this.alpha = alpha;
        }

        internal static void UpdateFades()
        {
            foreach (Graphic g in PlayerLoop.behaviours.OfType<Graphic>().ToArray())
            {
                if (g.m_fadeTime >= g.m_fadeDuration || !g.isActiveAndEnabled) continue;
                g.m_fadeTime += g.m_fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                g.alpha = Mathf.Lerp(g.m_fadeFrom, g.m_fadeTo, g.m_fadeTime / g.m_fadeDuration);
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    // Lays its active children out in rows of cells, from the upper left, as Unity's canvas update does.
    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }

        internal static void LayoutAll()
        {
            foreach (GridLayoutGroup g in PlayerLoop.behaviours.OfType<GridLayoutGroup>().ToArray())
                if (g.isActiveAndEnabled && g.transform is RectTransform rt)
                {
                    Vector2 size = rt.sizeDelta, step = g.cellSize + g.spacing;
                    int columns = System.Math.Max(1, (int)((size.x + g.spacing.x) / step.x));
                    int i = 0;
                    foreach (Transform child in rt.children.Where(c => c.gameObject.activeSelf).ToArray())
                    {
                        child.localPosition = new Vector3(-size.x / 2 + g.cellSize.x / 2 + i % columns * step.x,
                            size.y / 2 - g.cellSize.y / 2 - i / columns * step.y, child.localPosition.z);
                        i++;
                    }
                }
        }
    }

    /// <summary>
    /// Only alpha is kept, and nothing here reads it. In Unity a canvas group also multiplies its
    /// children's alpha, and its interactable and blocksRaycasts flags gate presses on them.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public abstract class UnityEventBase { }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in m_calls.ToArray()) call();
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is dropped, unlike Unity, whose event data keeps it; only
        /// position is carried.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void Awake() => current = this;
        /// <summary>
        /// Nothing here resets current when the component is disabled, so presses can still arrive
        /// while the object stays active. In Unity, disabling it moves current to another enabled
        /// event system, or to null.
        /// </summary>
        void OnEnable() => current = this;

        // Host: a press on the element, as a finger on the screen. Reaches it only while the event
        // system's object and the element are active and the element is enabled: pointer-down handlers
        // (the nearest object up the hierarchy that has some), then an interactable Button's onClick.
        public static bool Press(GameObject target)
        {
            if (!Reaches(target)) return false;
            var data = new PointerEventData(current) { position = Input.mousePosition };
            bool reached = Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            var button = target.GetComponent<Button>();
            if (button && button.enabled && button.interactable)
            {
                button.onClick.Invoke();
                reached = true;
            }
            return reached;
        }

        // Host: drag and drop events, delivered as Press delivers pointer-down.
        public static bool Drag(GameObject target, Vector2 position) =>
            Reaches(target) && Send<IDragHandler>(target, h => h.OnDrag(new PointerEventData(current) { position = position }));

        public static bool Drop(GameObject target, Vector2 position) =>
            Reaches(target) && Send<IDropHandler>(target, h => h.OnDrop(new PointerEventData(current) { position = position }));

        static bool Reaches(GameObject target)
        {
            if (current == null || !current.gameObject.activeInHierarchy || !target || !target.activeInHierarchy) return false;
            var graphic = target.GetComponent<Graphic>();
            return graphic == null || graphic.enabled;
        }

        static bool Send<T>(GameObject target, System.Action<T> run)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
                foreach (T h in handlers) run(h);
                if (handlers.Length > 0) return true;
            }
            return false;
        }
    }
}
