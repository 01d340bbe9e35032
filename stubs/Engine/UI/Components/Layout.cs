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

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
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
                // Only inactive children are skipped here, so a child whose LayoutElement has
                // ignoreLayout set is still stacked. The engine's layout groups leave such
                // children out.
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

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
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
            // Only ForceRebuildLayoutImmediate calls this here. The engine's fitter also resizes
            // by itself whenever its layout is marked dirty.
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
