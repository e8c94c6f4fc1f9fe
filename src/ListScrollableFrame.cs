/*
 * Generic base for scrolling list frames of PlayFab entries drawn by an EnhancedScroller. The data
 * list always has null header and footer slots; they get zero height and the null-cell prefab,
 * while real entries use cells of type J. A small state machine drives the frame: DidShow moves
 * Initial to Feed, which calls LoadFeed after the current frame ends. A back event from Initial or
 * Feed enters Close, which plays the exit animation. Subclasses supply the feed loading, row
 * heights, cell views and press handling.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using Lanretor.PlayFab;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public interface IListScrollableItemDelegate<T>
{
    void DidPressItem(ListScrollableItem<T> item);
}

public class ListScrollableItem<T> : EnhancedScrollerCellView
{
    public IListScrollableItemDelegate<T> listScrollableDelegate;
    [SerializeField]
    protected LoadingSpinner loadingSpinner;
    protected T currentEntry;

    public T CurrentEntry
    {
        get { return currentEntry; }
    }

    public virtual void SetData(T entry)
    {
        currentEntry = entry;
    }
    /// <summary>
    /// A null sprite hides the image and shows the spinner until a sprite arrives. Nothing happens
    /// when image itself is null.
    /// </summary>
    protected static void SetImage(Image image, Sprite sprite, LoadingSpinner spinner)
    {
        if (image != null)
        {
            if (sprite != null)
            {
                image.enabled = true;
                spinner.StopLoading();
                image.sprite = sprite;
            }
            else
            {
                image.enabled = false;
                spinner.StartLoading();
            }
        }
    }

    /// <summary>
    /// Stops the spinner so that a reused cell does not keep spinning for its previous entry.
    /// </summary>
    public void Recycle()
    {
        loadingSpinner.StopLoading();
    }

    public void DidPressItem()
    {
        if (listScrollableDelegate != null)
        {
            listScrollableDelegate.DidPressItem(this);
        }
    }

}

public class ListScrollableFrame<T, J> : ScalingFrame, IEnhancedScrollerDelegate, IListScrollableItemDelegate<T> where T : PlayFabEntry where J : ListScrollableItem<T>
{

    [SerializeField]
    protected RMEnhancedScroller feedScroller;
    protected SmallList<T> data;
    protected Dictionary<string, J> cellItemDict;
    [SerializeField]
    protected LoadingSpinner spinner;
    protected Animator animator;
    protected Common.Fsm.Fsm listFSM;
    protected T currentEntry;
    protected const string EVENT_GOTO_FEED = "StateGoToFeed";
    protected const string EVENT_BACK = "StateDidBack";
    protected const string INITIAL_STATE = "Initial";
    protected const string FEED_STATE = "Feed";
    protected const string CLOSE_STATE = "Close";


    [SerializeField]
    protected GameObject nullItemPrefab;
    [SerializeField]
    protected GameObject defaultItemPrefab;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        feedScroller.Delegate = this;
        feedScroller.cellViewWillRecycle = ScrollWillRecycleCell;
        animator = GetComponent<Animator>();
        data = MakeEmptyList();
        listFSM = MakeFSM();
    }

    protected SmallList<T> MakeEmptyList()
    {
        // A list with no entries has Count 2, and both null slots are laid out as zero-height null
        // cells.
        SmallList<T> result = new SmallList<T>();
        //add two null items for header and footer
        result.Insert(null, 0);
        result.Add(null);
        return result;
    }

    protected virtual Common.Fsm.Fsm MakeFSM()
    {
        Common.Fsm.Fsm result = new Common.Fsm.Fsm("FSM");

        Common.Fsm.FsmState initialState = result.AddState(INITIAL_STATE);
        Common.Fsm.FsmState feedState = result.AddState(FEED_STATE);
        Common.Fsm.FsmState closeState = result.AddState(CLOSE_STATE);

        closeState.AddAction(new Common.Fsm.FsmDelegateAction(
            closeState,
            (Common.Fsm.FsmState owner) => { DidPressBack(); }
        ));

        initialState.AddAction(new Common.Fsm.FsmDelegateAction(
            initialState,
            (Common.Fsm.FsmState owner) => { return; },
            (Common.Fsm.FsmState owner) => { return; },
            (Common.Fsm.FsmState owner) => { return; }
        ));

        // Entering Feed schedules LoadFeed for the end of the frame. Feed has no EVENT_GOTO_FEED
        // transition, and Close has no transitions at all.
        feedState.AddAction(new Common.Fsm.FsmDelegateAction(
            feedState,
            (Common.Fsm.FsmState owner) => { DoAfterEndOfFrame(() => LoadFeed()); },
            (Common.Fsm.FsmState owner) => { return; },
            (Common.Fsm.FsmState owner) => { return; }
        ));

        initialState.AddTransition(EVENT_GOTO_FEED, feedState);
        initialState.AddTransition(EVENT_BACK, closeState);
        feedState.AddTransition(EVENT_BACK, closeState);

        result.Start(INITIAL_STATE);

        return result;
    }

    /// <summary>
    /// Only acts when the frame is focused, and it goes through the state machine so that Close
    /// performs the exit.
    /// </summary>
    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            listFSM.SendEvent(EVENT_BACK);
        }
    }

    /// <summary>
    /// The base version hides the scroller and starts the spinner; overrides are expected to fill
    /// data and show the scroller.
    /// </summary>
    protected virtual void LoadFeed()
    {
        feedScroller.gameObject.SetActive(false);
        spinner.StartLoading();
    }

    protected void DoAfterEndOfFrame(System.Action action)
    {
        StartCoroutine(TriggerAfterLateUpdate(() => { action(); }));
    }

    IEnumerator TriggerAfterLateUpdate(System.Action action)
    {
        // Waits until the current frame has finished rendering before running the action.
        yield return new WaitForEndOfFrame();
        action();
    }

    public override void DidPressBack()
    {
        animator.SetTrigger("Exit");
        Invoke("BaseBack", 0.25f);

    }
    void BaseBack()
    {
        base.DidPressBack();
    }

    public void BackButtonPressed()
    {
        listFSM.SendEvent(EVENT_BACK);
    }

    protected override void DidShow()
    {
        base.DidShow();
        listFSM.SendEvent(EVENT_GOTO_FEED);
    }

    // here we receive the cell view for the cell that will be recycled
    protected virtual void ScrollWillRecycleCell(EnhancedScrollerCellView cell)
    {
        // Null header and footer cells are not of type J, so the cast fails and they are skipped.
        var cellView = cell as J;

        if (cellView)
        {
            cellView.Recycle();
        }
    }

    /// <summary>
    /// With this default every real row gets height 0, so subclasses that show rows override it.
    /// </summary>
    protected virtual float GetHeightForValue(T entry)
    {
        return 0;
    }

    /// This function will provide the intended cell view instance (not the null cells) on init
    protected virtual J CellViewForIndex(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        return scroller.GetCellView(defaultItemPrefab.GetComponent<EnhancedScrollerCellView>()) as J;
    }

    #region IEnhancedScrollerDelegate Implementation
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        if (data != null)
        {
            return data.Count;
        }
        return 0;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Null slots return 0, so the header and footer take no space.
        var entry = data[dataIndex];
        if (entry == null)
        {
            return 0;
        }
        return GetHeightForValue(entry);
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        if (data[dataIndex] == null)
        {
            return scroller.GetCellView(nullItemPrefab.GetComponent<EnhancedScrollerCellView>());
        }
        return CellViewForIndex(scroller, dataIndex, cellIndex);
    }

    #endregion

    public virtual void DidPressItem(ListScrollableItem<T> item)
    {

    }
}
