// Stand-in for the FancyScrollView library's base classes (namespace FancyScrollView): a plain
// carousel. Cells are cloned from cellBase; the cell for data index i is cells[i % cells.Count];
// a cell's position is (i - scroll position) * cellInterval + cellOffset, shown while in 0..1.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FancyScrollView
{
    public abstract class FancyScrollViewCell<TData, TContext> : MonoBehaviour
    {
        public int DataIndex { get; set; }

        public virtual void SetContext(TContext context)
        {
        }

        public abstract void UpdateContent(TData itemData);

        public abstract void UpdatePosition(float position);

        public virtual void UpdateUI(TData itemData)
        {
        }

        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }

    public abstract class FancyScrollView<TData, TContext> : MonoBehaviour
    {
        [SerializeField] protected float cellInterval = 0.2f;
        [SerializeField] protected float cellOffset = 0.5f;
        [SerializeField] protected bool loop;
        [SerializeField] protected GameObject cellBase;

        // Clones copy fields memberwise, so each view keeps its own cell list (cellsOwner).
        [NonSerialized] List<FancyScrollViewCell<TData, TContext>> cellList;
        [NonSerialized] int cellsOwner;
        protected List<TData> cellData = new List<TData>();
        protected TContext context;
        float currentPosition;

        protected List<FancyScrollViewCell<TData, TContext>> cells
        {
            get
            {
                int id = RuntimeHelpers.GetHashCode(this);
                if (cellList == null || cellsOwner != id)
                {
                    cellList = new List<FancyScrollViewCell<TData, TContext>>();
                    cellsOwner = id;
                }
                return cellList;
            }
        }

        protected void SetContext(TContext context)
        {
            this.context = context;
            foreach (var cell in cells)
            {
                cell.SetContext(context);
            }
        }

        // Redraws every visible cell's content and position.
        protected void UpdateContents()
        {
            Refresh(currentPosition, true);
        }

        protected void UpdatePosition(float position)
        {
            Refresh(position, false);
        }

        void Refresh(float position, bool forceContent)
        {
            currentPosition = position;
            float interval = Math.Max(0.0001f, cellInterval);
            float firstVisible = position - cellOffset / interval;
            int firstIndex = Mathf.CeilToInt(firstVisible);
            float firstPos = (firstIndex - firstVisible) * interval;

            int needed = 0;
            for (float p = firstPos; p <= 1f; p += interval)
            {
                needed++;
            }
            while (cells.Count < needed)
            {
                if (!CreateCell())
                {
                    return;
                }
            }

            int count = cellData == null ? 0 : cellData.Count;
            for (int k = 0; k < cells.Count; k++)
            {
                int dataIndex = firstIndex + k;
                float pos = firstPos + k * interval;
                var cell = cells[Mod(dataIndex, cells.Count)];
                if (loop && count > 0)
                {
                    dataIndex = Mod(dataIndex, count);
                }
                if (dataIndex < 0 || dataIndex >= count || pos > 1f)
                {
                    cell.SetVisible(false);
                    continue;
                }
                if (!cell.gameObject.activeSelf)
                {
                    cell.SetVisible(true);
                    forceContent = true;
                }
                if (forceContent || cell.DataIndex != dataIndex)
                {
                    cell.DataIndex = dataIndex;
                    cell.UpdateContent(cellData[dataIndex]);
                }
                cell.UpdatePosition(pos);
            }
        }

        bool CreateCell()
        {
            if (cellBase == null)
            {
                Debug.LogWarning("FancyScrollView: cellBase is not set.");
                return false;
            }
            Transform parent = cellBase.transform.parent != null ? cellBase.transform.parent : transform;
            GameObject go = Instantiate(cellBase, parent);
            go.SetActive(true);
            var cell = go.GetComponent<FancyScrollViewCell<TData, TContext>>();
            if (cell == null)
            {
                Debug.LogWarning("FancyScrollView: cellBase has no FancyScrollViewCell component.");
                Destroy(go);
                return false;
            }
            // A template left in the scene is only a template.
            if (cellBase.transform.parent != null)
            {
                cellBase.SetActive(false);
            }
            cell.SetContext(context);
            cell.DataIndex = -1;
            cells.Add(cell);
            return true;
        }

        static int Mod(int a, int n)
        {
            return n == 0 ? 0 : ((a % n) + n) % n;
        }
    }

    // Moves the scroll position to an item over a duration (ease-out cubic), reporting each
    // position and, once settled, the selected item.
    public class ScrollPositionController : MonoBehaviour
    {
        Action<float> onUpdatePosition;
        Action<int> onItemSelected;
        int dataCount;
        float position;
        float from, to, elapsed, duration;
        int targetIndex;
        bool scrolling;

        public void OnUpdatePosition(Action<float> callback)
        {
            onUpdatePosition = callback;
        }

        public void OnItemSelected(Action<int> callback)
        {
            onItemSelected = callback;
        }

        public void SetDataCount(int count)
        {
            dataCount = count;
        }

        /// <summary>
        /// The library's controller also moves the position by dragging, with inertia and elastic
        /// bounds. This one has no drag handling, so the position changes only through ScrollTo.
        /// </summary>
        public void ScrollTo(int index, float duration)
        {
            if (dataCount > 0)
            {
                index = Math.Max(0, Math.Min(dataCount - 1, index));
            }
            targetIndex = index;
            from = position;
            to = index;
            elapsed = 0;
            this.duration = duration;
            scrolling = true;
            if (duration <= 0)
            {
                Step(0);
            }
        }

        void Update()
        {
            if (scrolling)
            {
                Step(Time.deltaTime);
            }
        }

        void Step(float dt)
        {
            elapsed += dt;
            float t = duration <= 0 ? 1f : Math.Min(1f, elapsed / duration);
            float e = 1f - (1f - t) * (1f - t) * (1f - t);
            position = t >= 1f ? to : from + (to - from) * e;
            onUpdatePosition?.Invoke(position);
            if (t >= 1f)
            {
                scrolling = false;
                onItemSelected?.Invoke(targetIndex);
            }
        }
    }
}
