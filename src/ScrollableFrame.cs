/*
 * Base frame that acts as its scroller's delegate for a generic data list and tracks which visible
 * cell is selected. Start creates the cell map, sets the delegate and then calls the LoadData and
 * JumpToSelected hooks that subclasses fill in. Cells are recorded by data index when made, so a
 * snap can find its item; scrolling clears the selection and snapping sets it again.
 */
using UnityEngine;
using System.Collections;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class ScrollableFrame<T>: ScalingFrame, IEnhancedScrollerDelegate
{
	protected ScrollableItem selectedItem;
	protected ScrollableItem[] shownItems;
	protected SmallList<T> data;
	/// <summary>
	/// Maps a data index to the ScrollableItem last created for it; a missing key reads as null,
	/// which the snap and select paths check for.
	/// </summary>
	protected Hashtable hashCells;
	protected int selectedIndex;

	[SerializeField] protected RMEnhancedScroller scroller;
	[SerializeField] public GameObject itemPrefab;
	[SerializeField] public GameObject emptyPrefab;
	protected float characterCellWidth = 250f;

    protected virtual void LoadData()
    {
		
    }

	protected virtual void Start ()
    {
		hashCells = new Hashtable();
		scroller.Delegate = this;
		LoadData ();
		JumpToSelected ();
		DidLoadFrameDelayed ();
	}

	protected virtual void JumpToSelected()
    {
		
	}

	protected virtual void OnEnable()
    {
		// Handlers are attached here and detached in OnDisable, so a disabled frame gets no
		// scroller callbacks and none are added twice.
		scroller.scrollerSnapped += ScrollSnapped;
		scroller.scrollerScrollingChanged += ScrollChanged;
		scroller.scrollerScrolled += ScrollScrolled;
		scroller.cellViewWillRecycle += ScrollWillRecycleCell;
	}

	protected virtual void OnDisable()
	{
		scroller.scrollerSnapped -= ScrollSnapped;
		scroller.scrollerScrollingChanged -= ScrollChanged;
		scroller.scrollerScrolled -= ScrollScrolled;
		scroller.cellViewWillRecycle -= ScrollWillRecycleCell;
	}

	//Override it in case you need to do something when a cell has snapped.
	protected virtual void ScrollSnapped(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
    {
		selectedIndex = dataIndex;
		// If no item was recorded for the snapped index the cast yields null and nothing changes;
		// otherwise snapping stops, and selection is redone only when the item differs from the
		// current one.
		var item = (ScrollableItem)hashCells [selectedIndex];
		if (item != null) {
			scroller.snapping = false;
			if (selectedItem != item) {
				SetSelectedItem (item);
				SelectItem (selectedItem);
			}
		}
	}

	protected virtual void SetSelectedItem(ScrollableItem item)
    {
		selectedItem = item;
	}

	protected virtual void ScrollChanged(EnhancedScroller scroller, bool scrolling)
    {
		// When scrolling starts the current item is told it lost selection and cleared, so the
		// next snap selects afresh.
		if (scrolling) {
			if (selectedItem != null) {
				selectedItem.DidDeselect ();
				SetSelectedItem (null);
			}
		}
	}

	protected virtual void ScrollWillRecycleCell(EnhancedScrollerCellView cell)
	{

	}

	protected virtual void ScrollScrolled(EnhancedScroller scroller, Vector2 val, float scrollPosition)
    {
        
    }

	protected virtual void SelectItem(ScrollableItem item)
    {
		selectedIndex = item.dataIndex;
		item.DidSelect ();
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
    {
		return data.Count;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
		return characterCellWidth;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
		// Null data entries get a cell from emptyPrefab and are never put in hashCells, so
		// snapping onto them selects nothing.
		if (data [dataIndex] != null) {
			return CreateScrollableItemForIndex (scroller, dataIndex, cellIndex);
		} else {
			EnhancedScrollerCellView emptyCell = scroller.GetCellView (emptyPrefab.GetComponent<EnhancedScrollerCellView> ());
			return emptyCell;
		}
	}

    protected virtual ScrollableItem CreateScrollableItemForIndex(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var item = scroller.GetCellView (itemPrefab.GetComponent<EnhancedScrollerCellView> ()) as ScrollableItem;
		hashCells [dataIndex] = item;
        item.dataIndex = dataIndex;
		return item;
    }

	protected virtual void SelectCurrentCell()
    {
		var item = (ScrollableItem)hashCells [selectedIndex];
		if (item != null) {
			scroller.snapping = false;
			SetSelectedItem (item);
			SelectItem (selectedItem);
		}
	}

	protected virtual void DeselectCurrentCell()
    {
		if (selectedItem != null) {
			selectedItem.DidDeselect ();
		}
	}
}
