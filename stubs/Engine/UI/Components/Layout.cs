// Stand-in for the game engine's UI layout (UnityEngine.UI layout groups, ContentSizeFitter,
// LayoutElement, LayoutRebuilder, LayoutUtility; RectOffset): layout groups hold their settings; only a
// VerticalLayoutGroup places children (stacked top-down, each frame); a rebuild sizes each ContentSizeFitter's rect to its preferred size, measured from
// its Text or Image.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int horizontal
        {
            get { return left + right; }
        }

        public int vertical
        {
            get { return top + bottom; }
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { m_ChildAlignment = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        public bool childForceExpandWidth
        {
            get { return m_ChildForceExpandWidth; }
            set { m_ChildForceExpandWidth = value; }
        }

        public bool childForceExpandHeight
        {
            get { return m_ChildForceExpandHeight; }
            set { m_ChildForceExpandHeight = value; }
        }

        public bool childControlWidth
        {
            get { return m_ChildControlWidth; }
            set { m_ChildControlWidth = value; }
        }

        public bool childControlHeight
        {
            get { return m_ChildControlHeight; }
            set { m_ChildControlHeight = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        /// <summary>
        /// The layout pass of each frame: active children are stacked from the top of this rect in
        /// sibling order, each by its height plus spacing (x and size are left as they are).
        /// </summary>
        void LateUpdate()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null)
            {
                return;
            }
            float y = rt.rect.yMax - padding.top;
            foreach (Transform child in transform)
            {
                RectTransform c = child as RectTransform;
                if (c == null || !child.gameObject.activeSelf)
                {
                    continue;
                }
                float h = c.rect.height;
                c.localPosition = new Vector3(c.localPosition.x, y - h * (1f - c.pivot.y), c.localPosition.z);
                y -= h + spacing;
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }

        public enum Axis { Horizontal, Vertical }

        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Corner startCorner { get { return m_StartCorner; } set { m_StartCorner = value; } }

        public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }

        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }

        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
        public float flexibleWidth = -1f;
        public float flexibleHeight = -1f;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit
        {
            get { return m_HorizontalFit; }
            set { m_HorizontalFit = value; }
        }

        public FitMode verticalFit
        {
            get { return m_VerticalFit; }
            set { m_VerticalFit = value; }
        }

        // Sets the rect's size on each fitted axis (width first, as wrapping text's height depends on it).
        internal void Fit()
        {
            RectTransform rt = GetComponent<RectTransform>();
            if (rt == null)
            {
                return;
            }
            FitAxis(rt, 0, m_HorizontalFit);
            FitAxis(rt, 1, m_VerticalFit);
        }

        static void FitAxis(RectTransform rt, int axis, FitMode mode)
        {
            if (mode == FitMode.Unconstrained)
            {
                return;
            }
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
            Vector2 sizeDelta = rt.sizeDelta;
            if (axis == 0)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
            rt.sizeDelta = sizeDelta;
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            // Children first, so a parent measures sizes that are already fitted.
            List<ContentSizeFitter> fitters = new List<ContentSizeFitter>(layoutRoot.GetComponentsInChildren<ContentSizeFitter>());
            fitters.Reverse();
            foreach (ContentSizeFitter fitter in fitters)
            {
                if (fitter.isActiveAndEnabled)
                {
                    fitter.Fit();
                }
            }
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return Measure(rect, axis, true);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return Math.Max(Measure(rect, axis, true), Measure(rect, axis, false));
        }

        public static float GetPreferredWidth(RectTransform rect)
        {
            return GetPreferredSize(rect, 0);
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return GetPreferredSize(rect, 1);
        }

        // The largest value the rect's enabled layout elements (Text, Image, LayoutElement) give.
        static float Measure(RectTransform rect, int axis, bool min)
        {
            float result = 0f;
            if (rect == null)
            {
                return result;
            }
            foreach (Text text in rect.GetComponents<Text>())
            {
                if (text.isActiveAndEnabled && !min)
                {
                    result = Math.Max(result, axis == 0 ? text.preferredWidth : text.preferredHeight);
                }
            }
            foreach (Image image in rect.GetComponents<Image>())
            {
                if (image.isActiveAndEnabled && !min)
                {
                    result = Math.Max(result, axis == 0 ? image.preferredWidth : image.preferredHeight);
                }
            }
            foreach (LayoutElement element in rect.GetComponents<LayoutElement>())
            {
                if (element.isActiveAndEnabled && !element.ignoreLayout)
                {
                    float v = min ? (axis == 0 ? element.minWidth : element.minHeight)
                        : (axis == 0 ? element.preferredWidth : element.preferredHeight);
                    result = Math.Max(result, v);
                }
            }
            return result;
        }
    }
}
