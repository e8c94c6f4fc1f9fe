/*
 * Scroller cell that remembers its data index and offers empty select, deselect and recycle hooks
 * for subclasses.
 */
using EnhancedUI.EnhancedScroller;

public class ScrollableItem : EnhancedScrollerCellView
{
	public int dataIndex;

	public virtual void DidSelect()
    {
        
    }

	public virtual void DidDeselect()
    {
        
    }

    public virtual void RecycleView()
    {
        
    }
}
