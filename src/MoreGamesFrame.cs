/*
 * Fills the shared list frame with game entries fetched from PlayFabMoreGamesManager, padded with
 * a null row at each end. It then fetches each game's icon and refreshes the matching cell when
 * the icon arrives. Pressing an item opens that entry's storeURL.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using Lanretor.PlayFab;
using Lanretor.Util;
using UnityEngine;

public class MoreGamesFrame : ListScrollableFrame<PlayFabMoreGamesEntry, MoreGamesItem>, IEnhancedScrollerDelegate
{

	protected override void LoadFeed(){
		base.LoadFeed();

		SingletonBehaviour<PlayFabMoreGamesManager>.Instance.FetchGamesList ((m_lambda, moreGamesList) => {
			feedScroller.gameObject.SetActive(true); 
			spinner.StopLoading ();
			data.Clear();
			foreach(PlayFabMoreGamesEntry gameEntry in moreGamesList){
				data.Add(gameEntry);
			}
			// Null rows at both ends, so n games give n+2 rows; for example, 3 games put nulls at
			// indices 0 and 4.
			data.Insert(null, 0);
			data.Add(null);
			// Reset before ReloadData so the dictionary maps entry ids to cells built for this
			// load. The icon callbacks skip ids without a live cell.
			cellItemDict = new Dictionary<string, MoreGamesItem> ();
			feedScroller.ReloadData();

			foreach(PlayFabMoreGamesEntry playFabMoreGamesEntry in moreGamesList) {
				SingletonBehaviour<PlayFabMoreGamesManager>.Instance.FetchIcon (playFabMoreGamesEntry, (m_lambda2, entry, texture) => {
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
	/// Takes a pooled view for the prefab's component and records it as the latest cell for that
	/// entry id, replacing any earlier one.
	/// </summary>
	protected override MoreGamesItem CellViewForIndex(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		var cellView = scroller.GetCellView (defaultItemPrefab.GetComponent<MoreGamesItem>()) as MoreGamesItem;
		cellView.SetData (data [dataIndex]);
		cellView.listScrollableDelegate = this;
		cellItemDict [data[dataIndex].id] = cellView;

		return cellView;
	}
		
	protected override float GetHeightForValue(PlayFabMoreGamesEntry entry){
		// Every row is 186 units tall.
		return 186;
	}

	public override void DidPressItem(ListScrollableItem<PlayFabMoreGamesEntry> item){
		base.DidPressItem (item);

		var entry = item.CurrentEntry;
		Application.OpenURL (entry.storeURL);
	}
}
