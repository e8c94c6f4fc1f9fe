// Stand-in for the EnhancedScroller plug-in (EnhancedUI.EnhancedScroller): builds every cell through its
// delegate on ReloadData, recycles cells by identifier, and reports scrolls and snaps. No layout or drawing.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewWillRecycleDelegate(EnhancedScrollerCellView cellView);
    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);
    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);
    public delegate void ScrollerScrollingChangedDelegate(EnhancedScroller scroller, bool scrolling);

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        /// <summary>Cells are reused only for a prefab with the same identifier.</summary>
        public string cellIdentifier;
        [System.NonSerialized] public int cellIndex;
        [System.NonSerialized] public int dataIndex;
        [System.NonSerialized] public bool active;

        public virtual void RefreshCellView() { }
    }

    /// <summary>
    /// ScrollPosition is the distance along the list at the snap point; a cell covers
    /// [its offset, its offset + size + spacing).
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical, Horizontal }

        public ScrollDirectionEnum scrollDirection;
        public float spacing;
        public bool snapping;

        public CellViewWillRecycleDelegate cellViewWillRecycle;
        public ScrollerScrolledDelegate scrollerScrolled;
        public ScrollerSnappedDelegate scrollerSnapped;
        public ScrollerScrollingChangedDelegate scrollerScrollingChanged;

        readonly List<EnhancedScrollerCellView> m_Active = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> m_Recycled = new List<EnhancedScrollerCellView>();
        readonly List<float> m_Offsets = new List<float>();
        float m_Position;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        public int NumberOfCells { get { return m_Offsets.Count > 0 ? m_Offsets.Count - 1 : 0; } }

        public float ScrollSize { get { return m_Offsets.Count > 0 ? m_Offsets[m_Offsets.Count - 1] : 0f; } }

        /// <summary>Setting it raises scrollerScrolled.</summary>
        public float ScrollPosition
        {
            get { return m_Position; }
            set
            {
                m_Position = Mathf.Clamp(value, 0f, ScrollSize);
                if (scrollerScrolled != null)
                {
                    float n = ScrollSize > 0f ? m_Position / ScrollSize : 0f;
                    scrollerScrolled(this, scrollDirection == ScrollDirectionEnum.Vertical ? new Vector2(0f, n) : new Vector2(n, 0f), m_Position);
                }
            }
        }

        /// <summary>Recycles the shown cells, then asks the delegate for every cell again.</summary>
        public void ReloadData(float scrollPositionFactor = 0f)
        {
            foreach (var cell in m_Active)
            {
                if (cell == null)
                {
                    continue;
                }
                if (cellViewWillRecycle != null)
                {
                    cellViewWillRecycle(cell);
                }
                cell.active = false;
                cell.gameObject.SetActive(false);
                m_Recycled.Add(cell);
            }
            m_Active.Clear();
            m_Offsets.Clear();
            m_Offsets.Add(0f);
            int count = Delegate != null ? Delegate.GetNumberOfCells(this) : 0;
            // Every cell is built, placed and kept active here, unlike the plug-in, which creates
            // cell views only for the visible range and recycles them while the list scrolls.
            for (int i = 0; i < count; i++)
            {
                float offset = m_Offsets[i];
                m_Offsets.Add(offset + Delegate.GetCellViewSize(this, i) + spacing);
                var cell = Delegate.GetCellView(this, i, i);
                // The cell index always equals the data index in this stub, which has no looping;
                // in the plug-in they differ once the list loops.
                cell.cellIndex = i;
                cell.dataIndex = i;
                cell.active = true;
                cell.transform.SetParent(transform, false);
                cell.transform.localPosition = scrollDirection == ScrollDirectionEnum.Vertical ? new Vector3(0f, -offset, 0f) : new Vector3(offset, 0f, 0f);
                cell.gameObject.SetActive(true);
                m_Active.Add(cell);
            }
            ScrollPosition = scrollPositionFactor * ScrollSize;
        }

        /// <summary>A recycled cell with the prefab's identifier, or a new copy of the prefab.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            for (int i = 0; i < m_Recycled.Count; i++)
            {
                var cell = m_Recycled[i];
                if (cell != null && cell.cellIdentifier == cellPrefab.cellIdentifier)
                {
                    m_Recycled.RemoveAt(i);
                    return cell;
                }
            }
            var go = Instantiate(cellPrefab.gameObject, transform);
            return go.GetComponent<EnhancedScrollerCellView>();
        }

        public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex)
        {
            return m_Active.Find(c => c != null && c.dataIndex == dataIndex);
        }

        /// <summary>Scrolls to the middle of the cell; with snapping on, snaps there.</summary>
        public void JumpToDataIndex(int dataIndex)
        {
            // No scroller offset, cell offset or tween can be given here, unlike the plug-in's
            // JumpToDataIndex, which takes them as further arguments.
            if (dataIndex < 0 || dataIndex >= NumberOfCells)
            {
                return;
            }
            ScrollPosition = (m_Offsets[dataIndex] + m_Offsets[dataIndex + 1]) * 0.5f;
            if (snapping)
            {
                Snap();
            }
        }

        /// <summary>Raises scrollerSnapped for the cell at the scroll position.</summary>
        public void Snap()
        {
            for (int i = 0; i < NumberOfCells; i++)
            {
                if (m_Position < m_Offsets[i + 1] || i == NumberOfCells - 1)
                {
                    if (scrollerSnapped != null)
                    {
                        scrollerSnapped(this, i, i, GetCellViewAtDataIndex(i));
                    }
                    return;
                }
            }
        }

        public void RefreshActiveCellViews()
        {
            foreach (var cell in m_Active)
            {
                if (cell != null)
                {
                    cell.RefreshCellView();
                }
            }
        }
    }
}
