/*
 * Fills one leaderboard row's name, score, rank, portrait and highlight, either from a Facebook
 * score entry or from a PlayFab id plus character data. The PlayFab manager singleton fetches
 * profile pictures and names, and its success callbacks replace the text and sprite set here;
 * error callbacks only print or do nothing, keeping the earlier values.
 */
using Lanretor;
using Lanretor.PlayFab;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class LeaderboardItem : MonoBehaviour
{
	public ILeaderboardSource itemDelegate;
	public Text name;
	public Text score;
	public Text rank;
	public Image profileImage;
	public GameObject highlight;

	public void InitializeWithName(string name, int score, int rank, PlayFabFacebookScore entry)
	{
		this.name.text = name;
		// "N0" adds group separators and drops decimals, e.g. 12345 shows as "12,345" in an
		// English culture.
		this.score.text = string.Empty + score.ToString("N0");
		this.rank.text = string.Empty + rank + ".";

		SingletonBehaviour<PlayFabManager>.Instance.FetchProfilePicture(entry, 80, 80, (pfM, texture2D) =>
		{
			print(name + ": Profile image fetched");
			this.profileImage.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
		}
			, (pfm, error) =>
			{
				print(name + ": Error: " + error);
			}
			);
		// The highlight test compares the display name against the local PlayFab id.
		if (SingletonBehaviour<PlayFabManager>.Instance.PlayFabId == name)
			highlight.SetActive(true);
	}

	public void InitializeWithPlayfabId(string playfabId, int score, int rank, Characters.CharacterData characterData)
	{
		// The character's localized title and portrait act as placeholders until the fetch
		// callbacks replace them.
		name.text = Localizer.GetText(Localizer.GetCharacterTitleKey(characterData.key + ".default"));
		this.score.text = string.Empty + score.ToString("N0");
		profileImage.sprite = characterData.portrait;
		this.rank.text = string.Empty + rank + ".";
		SingletonBehaviour<PlayFabManager>.Instance.FetchProfileName(playfabId, (pfM, fbName) =>
		{
			// The fetched name is applied only when the manager's own id differs from this row's
			// id, so the local player's row keeps "YOU".
			if (pfM.PlayFabId != playfabId)
				name.text = fbName;
		}
			, (pfM, error) =>
			{
			}
			);
		SingletonBehaviour<PlayFabManager>.Instance.FetchProfilePicture(playfabId, 80, 80, (pfM, texture2D) =>
		{
			this.profileImage.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
		}
			, (pfm, error) =>
			{
			}
			);
		if (SingletonBehaviour<PlayFabManager>.Instance.PlayFabId == playfabId)
		{
			name.text = "YOU";
			highlight.SetActive(true);
		}
	}

}
