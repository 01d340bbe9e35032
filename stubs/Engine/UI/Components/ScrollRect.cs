// Stand-in for the game engine's UnityEngine.UI.ScrollRect: holds content, viewport, scroll directions and
// the normalized scroll position (0 bottom/left, 1 top/right); a change fires onValueChanged. Content is
// not moved and there is no inertia.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        [SerializeField] ScrollRectEvent m_OnValueChanged;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return Owned.Get(this, ref m_OnValueChanged, old => new ScrollRectEvent()); }
            set { m_OnValueChanged = value; }
        }

        public float verticalNormalizedPosition
        {
            // The stored number is returned as it is; Unity works it out from where the content
            // sits against the viewport.
            get { return m_NormalizedPosition.y; }
            set { SetNormalized(new Vector2(m_NormalizedPosition.x, value)); }
        }

        void SetNormalized(Vector2 position)
        {
            if (m_MovementType == MovementType.Clamped)
            {
                position = new Vector2(Mathf.Clamp01(position.x), Mathf.Clamp01(position.y));
            }
            if (position == m_NormalizedPosition)
            {
                return;
            }
            m_NormalizedPosition = position;
            // This fires at once with the stored value; Unity invokes onValueChanged from
            // LateUpdate, after the content has moved.
            onValueChanged.Invoke(position);
        }
    }
}
