// Stand-in for UnityEngine.UI.ScrollRect and LayoutRebuilder: scroll position kept as data (0..1 per axis, y = 1 is the top); layout is not computed.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public float scrollSensitivity = 1f;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 m_Position = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get { return m_Position; }
            set
            {
                Vector2 v = new Vector2(Math.Max(0f, Math.Min(1f, value.x)), Math.Max(0f, Math.Min(1f, value.y)));
                if (v.x == m_Position.x && v.y == m_Position.y) return;
                m_Position = v;
                onValueChanged.Invoke(v);
            }
        }
        public float horizontalNormalizedPosition { get { return m_Position.x; } set { normalizedPosition = new Vector2(value, m_Position.y); } }
        public float verticalNormalizedPosition { get { return m_Position.y; } set { normalizedPosition = new Vector2(m_Position.x, value); } }
        public void StopMovement() { velocity = new Vector2(0f, 0f); }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
