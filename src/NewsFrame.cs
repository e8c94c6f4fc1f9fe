/*
 * Adds an Article state to the list frame's state machine, reached from the feed by pressing an
 * item and left with the back event. The feed loads news from PlayFabNewsManager into feedData
 * with null padding, then fetches each entry's thumbnail and full image, makes sprites from them
 * and refreshes the cell. The article state points data at articleData, which holds only the
 * pressed entry. Cell prefab and row height depend on the current state and article type, and the
 * pressed entry is also given to _fakeSizer so its height can size the article row.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using Lanretor.PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Util;

public class NewsFrame : ListScrollableFrame<PlayFabNewsEntry, NewsItem>, IEnhancedScrollerDelegate
{
	/// <summary>
	/// Shown while in the feed, hidden in the article view.
	/// </summary>
	[SerializeField] private GameObject _buttonRoot;

	/// <summary>
	/// Two lists are kept so that switching between feed and article only reassigns data.
	/// </summary>
	protected SmallList<PlayFabNewsEntry> feedData;
	protected SmallList<PlayFabNewsEntry> articleData;

	[SerializeField] private GameObject _previewItemPrefab;
	[SerializeField] private GameObject _bannerItemPrefab;
	[SerializeField] private GameObject _fullArticleItemPrefab;

	/// <summary>
	/// A NewsItem outside the list that receives the selected entry; in the article state its
	/// RectTransform height becomes the row height.
	/// </summary>
	[SerializeField] private NewsItem _fakeSizer;

	private const string EVENT_GOTO_ARTICLE = "StateGoToArticle";
	private const string ARTICLE_STATE = "Article";

	protected override void Awake()
	{
		base.Awake();
		feedData = MakeEmptyList();
		articleData = MakeEmptyList();
	}

	protected override Common.Fsm.Fsm MakeFSM() {

		var fsm = base.MakeFSM();
		Common.Fsm.FsmState stateArticle = fsm.AddState (ARTICLE_STATE);
		Common.Fsm.FsmState stateFeed = fsm.GetState (FEED_STATE);
		Common.Fsm.FsmState stateClose = fsm.GetState (CLOSE_STATE);

		stateArticle.AddAction (new Common.Fsm.FsmDelegateAction (
			stateArticle, 
			(owner) => {
				// LoadArticle runs after the current frame ends, and its reload is deferred once
				// more.
				DoAfterEndOfFrame(() => {
					LoadArticle();
				});
			},
			(owner) => {

			},
			(owner) => {

			},
			null
		));

		stateFeed.AddTransition (EVENT_GOTO_ARTICLE, stateArticle);
		stateArticle.AddTransition (EVENT_BACK, stateFeed);

		return fsm;
	}

	protected override void LoadFeed(){
		base.LoadFeed();

		_buttonRoot.SetActive (true);
		SingletonBehaviour<PlayFabNewsManager>.Instance.FetchNewsList ((m_lambda, newsList) => {
			feedScroller.gameObject.SetActive(true); 
			spinner.StopLoading ();
			feedData.Clear();
			foreach(PlayFabNewsEntry newsEntry in newsList){
				feedData.Add(newsEntry);
			}
			// Same null padding as the other lists: n entries give n+2 rows.
			feedData.Insert(null, 0);
			feedData.Add(null);
			data = feedData;
			cellItemDict = new Dictionary<string, NewsItem> ();
			feedScroller.ReloadData();

			foreach(PlayFabNewsEntry news in newsList) {
				// Two fetches per entry, one for each image link. Each callback stores the
				// texture, wraps the whole texture in a sprite with a centred pivot and refreshes
				// the cell if it is still mapped.
				SingletonBehaviour<PlayFabNewsManager>.Instance.FetchImage (news, news.thumbnailLink, (m_lambda2, entry, texture) => {
					news.thumbnail = texture;
					news.thumbnailSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
					if(cellItemDict.ContainsKey(entry.id) && cellItemDict[entry.id] != null){
						cellItemDict [entry.id].UpdateImages ();
					}
				}, null);
				SingletonBehaviour<PlayFabNewsManager>.Instance.FetchImage (news, news.fullImageLink, (m_lambda2, entry, texture) => {
					news.fullImage = texture;
					news.fullImageSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
					if(cellItemDict.ContainsKey(entry.id) && cellItemDict[entry.id] != null){
						cellItemDict [entry.id].UpdateImages ();
					}
				}, null);
			}
		}, (m_lambda, error) => {
			spinner.StopLoading ();
		});
	}

	/// <summary>
	/// Builds the list [null, entry, null] from currentEntry. The spinner is stopped in the same
	/// call because the reload itself waits until the end of the frame.
	/// </summary>
	private void LoadArticle() {
		_buttonRoot.SetActive (false);
		spinner.StartLoading ();
		articleData.Clear();
		articleData.Add (currentEntry);
		articleData.Insert(null, 0);
		articleData.Add(null);
		data = articleData;
		LateReload();
		spinner.StopLoading ();
	}

	// Helps fix offset bug
	private void LateReload() {
		DoAfterEndOfFrame(() => {
			feedScroller.ReloadData();
		});
	}

	public void DidPressTwitter()
	{
		Application.OpenURL("https://twitter.com/examplestudio");
	}

	public void DidPressInstagram()
	{
		Application.OpenURL("https://www.instagram.com/examplestudio/");
	}

	public void DidPressFB()
	{
		Application.OpenURL("https://www.facebook.com/examplestudio/");
	}

	protected override NewsItem CellViewForIndex(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		NewsItem cellView = null;

		PlayFabNewsEntry item = data [dataIndex];

		// The state is checked before the type, so in the article view every row uses the
		// full-article prefab.
		if(listFSM.GetCurrentState().GetName() == ARTICLE_STATE) {
			cellView = scroller.GetCellView(_fullArticleItemPrefab.GetComponent<EnhancedScrollerCellView>()) as NewsItem;
		} else if(item.articleType == PlayFabArticleType.Preview) {
			cellView = scroller.GetCellView(_previewItemPrefab.GetComponent<EnhancedScrollerCellView>()) as NewsItem;
		} else if(item.articleType == PlayFabArticleType.Banner) {
			cellView = scroller.GetCellView(_bannerItemPrefab.GetComponent<EnhancedScrollerCellView>()) as NewsItem;
		} else {
			cellView = scroller.GetCellView(defaultItemPrefab.GetComponent<EnhancedScrollerCellView>()) as NewsItem;
		}

		cellView.SetData (item);
		cellView.listScrollableDelegate = this;
		cellItemDict [item.id] = cellView;

		// For example, id "42" gives "news_42", which is set to 1 the first time a cell for that
		// entry is built.
		string KEY_PLAYER_OPENS_NEWS = string.Format("news_{0}", item.id);
		if(PlayerPrefs.GetInt(KEY_PLAYER_OPENS_NEWS) == 0) {
			PlayerPrefs.SetInt(KEY_PLAYER_OPENS_NEWS, 1);
		}

		return cellView;
	}
		
	protected override float GetHeightForValue(PlayFabNewsEntry entry){
		// Article rows take the sizer's height; Preview is 460, Banner is 451.5 and all other
		// types are 150.
		if(listFSM.GetCurrentState().GetName() == ARTICLE_STATE) {
			return _fakeSizer.transform.GetComponent<RectTransform> ().sizeDelta.y;
		} else if(entry.articleType == PlayFabArticleType.Preview) {
			return 460f;
		} else if(entry.articleType == PlayFabArticleType.Banner) {
			return 451.5f;
		}
		return 150;
	}

	public override void DidPressItem(ListScrollableItem<PlayFabNewsEntry> item){
		base.DidPressItem (item);

		// Set before the event because the article state's deferred enter action reads
		// currentEntry through LoadArticle, and row heights read the sizer.
		currentEntry = item.CurrentEntry;
		_fakeSizer.SetData(currentEntry);

		listFSM.SendEvent (EVENT_GOTO_ARTICLE);
	}
}
