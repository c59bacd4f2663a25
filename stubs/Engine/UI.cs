// Stand-in for Unity's UI package (UnityEngine.UI), its event system (UnityEngine.EventSystems) and
// UnityEvent (UnityEngine.Events). Only what the scripts call; no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        /// <summary>A new event of the same type holding the same listeners (what Instantiate gives a clone).</summary>
        internal UnityEventBase Clone()
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType());
            e.listeners.AddRange(listeners);
            return e;
        }
        protected void Add(Delegate d) { listeners.Add(d); }
        protected void Remove(Delegate d) { listeners.Remove(d); }
        protected void Fire(params object[] args) { foreach (var d in listeners.ToList()) d.DynamicInvoke(args); }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (UnityAction d in listeners.ToList()) d(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in listeners.ToList()) d(arg0); }
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void Invoke(T0 a, T1 b, T2 c) { foreach (UnityAction<T0, T1, T2> d in listeners.ToList()) d(a, b, c); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored here, unlike Unity, where the event data keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position;
        public GameObject pointerPress;
    }

    /// <summary>One event system for the host's pointer; answers what lies under it and what is selected.</summary>
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// This only stores the object, while Unity also sends deselect and select events to the
        /// old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        /// <summary>True when the pointer is on an object with a raycast-target graphic or a pointer handler.</summary>
        public bool IsPointerOverGameObject(int pointerId = -1)
        {
            var go = Engine.pointerOver;
            return go != null && go.components.Any(c => c is UI.Graphic && ((UI.Graphic)c).raycastTarget || c is IEventSystemHandler);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        static readonly Regex markup = new Regex("<[^>]*>");
        /// <summary>Width of the text without markup: full width for CJK characters, about half for the rest.</summary>
        public static float Measure(string text, float fontSize)
        {
            return markup.Replace(text ?? string.Empty, string.Empty).Sum(c => c >= 0x2E80 ? fontSize : fontSize * 0.55f);
        }
    }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
        /// <summary>
        /// This is an estimate from character counts, unlike Unity, which measures with the font's
        /// glyphs. For example, "abc" at size 14 gives 3 × 7.7 = 23.1.
        /// </summary>
        public float preferredWidth { get { return Measure(text, fontSize); } }
    }
    public class Image : MaskableGraphic { }
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Selectable : MonoBehaviour { }
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// This fires for every click, while Unity fires only for the left button on an active,
        /// interactable button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { onClick.Invoke(); }
    }
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        public void OnPointerClick(PointerEventData eventData) { isOn = !isOn; }
    }
    public class InputField : Selectable { public string text = string.Empty; }

    /// <summary>Scrolls its content vertically when the host drags; springs back inside the bounds on release.</summary>
    public class ScrollRect : MonoBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        float Range { get { return Math.Max(1, content.sizeDelta.y - ((RectTransform)transform).sizeDelta.y); } }
        /// <summary>1 at the top, 0 at the bottom.</summary>
        public float verticalNormalizedPosition
        {
            get { return 1 - content.anchoredPosition.y / Range; }
            // Setting the position fires no onValueChanged here, while Unity reports the move at
            // its next LateUpdate.
            set { content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * Range); }
        }
        internal void Scroll(float dy)
        {
            content.anchoredPosition += new Vector2(0, dy);
            onValueChanged.Invoke(new Vector2(0, verticalNormalizedPosition));
        }
        internal void Release()
        {
            var y = content.anchoredPosition.y;
            var max = Math.Max(0, content.sizeDelta.y - ((RectTransform)transform).sizeDelta.y);
            if (y >= 0 && y <= max) return;
            // The content jumps straight inside the bounds here, while Unity's default elastic
            // movement eases it back over several frames.
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, Math.Max(0, Math.Min(y, max)));
            onValueChanged.Invoke(new Vector2(0, verticalNormalizedPosition));
        }
    }

    /// <summary>Lays its active children out in rows from the top left and sizes its rect's height to them.</summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        internal void Layout()
        {
            var rt = (RectTransform)transform;
            var items = rt.children.Where(c => c.gameObject.activeSelf).Cast<RectTransform>().ToList();
            int columns = Math.Max(1, (int)((rt.sizeDelta.x + spacing.x) / (cellSize.x + spacing.x)));
            for (int i = 0; i < items.Count; i++)
            {
                items[i].sizeDelta = cellSize;
                items[i].anchoredPosition = new Vector2(i % columns * (cellSize.x + spacing.x), -(i / columns) * (cellSize.y + spacing.y));
            }
            int rows = (items.Count + columns - 1) / columns;
            // This resizes its own rect, while in Unity a layout group only reports preferred
            // sizes and another component applies them.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, rows == 0 ? 0 : rows * (cellSize.y + spacing.y) - spacing.y);
        }
    }

    public class CanvasScaler : MonoBehaviour { public Vector2 referenceResolution = new Vector2(800, 600); }

    public static class LayoutUtility
    {
        /// <summary>A text's line height, else the rect's height.</summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            var text = rect.GetComponent<Text>();
            // This gives one line of 1.2 times the font size and ignores wrapping and line count,
            // unlike Unity, which lays the text out.
            return text != null ? text.fontSize * 1.2f : rect.sizeDelta.y;
        }
    }
}
