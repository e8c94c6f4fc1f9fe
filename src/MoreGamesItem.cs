/*
 * Cell for one more-games entry. It shows the icon sprite through the base SetImage with the
 * loading spinner, and the name and description in whichever text fields are assigned;
 * MoreGamesFrame calls UpdateImages again once the icon loads.
 */
using DG.Tweening;
using NorriZo;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.PlayFab;

public class MoreGamesItem : ListScrollableItem<PlayFabMoreGamesEntry> {

	public Image thumbnailImage;
	public Text title;
	public Text description;

	public void UpdateImages() {
		SetImage (thumbnailImage, currentEntry.iconSprite, loadingSpinner);
	}

	override public void SetData(PlayFabMoreGamesEntry entry){
		currentEntry = entry;

		UpdateImages ();

		if(title != null){
			title.text = entry.name;
		}
		if (description != null) {
			description.text = entry.description;
		}
	}

}
