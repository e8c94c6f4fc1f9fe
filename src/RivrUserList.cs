/*
 * ScriptableObject asset whose OnEnable indexes the inspector arrays of users and like types by
 * key. The getters read those indexes and return null for absent keys, GetPostKey builds a caption
 * key with a random suffix, and RandomCommenter draws a user key not yet used.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RivrUserList", menuName = "Lanretor/Rivr/User List")]
public class RivrUserList : ScriptableObject {
    public RivrUserData[] rivrUsers;
    private Dictionary<string, RivrUserData> rivrData;
    private List<string> commenters;

    public RivrLikeType[] rivrLikes;
    private Dictionary<LikeType, RivrLikeType> rivrLikeData;

    public RivrCaptionData[] rivrCaptions;

    public void OnEnable() {
        commenters = new List<string>();
        rivrData = new Dictionary<string, RivrUserData>();
        // Dictionary.Add throws on a repeated or null userKey, so each user needs a distinct key;
        // commenters keeps array order.
        foreach (RivrUserData rivr in rivrUsers) {
            rivrData.Add(rivr.userKey, rivr);
            commenters.Add(rivr.userKey);
        }

        rivrLikeData = new Dictionary<LikeType, RivrLikeType>();
        foreach (RivrLikeType like in rivrLikes) {
            rivrLikeData.Add(like.likeType, like);
        }
    }

    public Sprite GetLikeSpriteForType(LikeType type) {
        if (rivrLikeData.ContainsKey(type)) {
            return rivrLikeData[type].sprite;
        } //found like

        return null;
    } //GetLikeSpriteForType

    public Sprite GetSpriteForKey(string userKey) {
        if (rivrData.ContainsKey(userKey)) {
            return rivrData[userKey].sprite;
        } //found rivr data

        return null;
    } //GetSpriteForKey

    public string GetPostKey(int levelKey) {
        // Any index outside rivrCaptions falls back to the fixed key basic.1.
        if (levelKey < 0 || levelKey > rivrCaptions.Length - 1) {
            return "basic.1";
        } //outside bounds

        RivrCaptionData data = rivrCaptions[levelKey];
        // The float Random.Range result is cast down, so range (1, 4) mostly yields suffixes 1 to
        // 3; 4 appears only when the roll lands exactly on the maximum.
        return data.captionKey + "." + (int)Random.Range(data.range.x, data.range.y);
    } //GetPostKey

    public string RandomCommenter(List<string> previousCommenters = null) {
        List<string> possibleCommenters = new List<string>(commenters);
        if (previousCommenters != null && previousCommenters.Count > 0) {
            foreach (string commenter in previousCommenters) {
                possibleCommenters.Remove(commenter);
            } //loop through previous commenters
        } //previously used commenters

        if (possibleCommenters.Count > 0) {
            // The int overload excludes the upper bound, so every remaining index can be drawn:
            // with a, b, c and previous [b], the pick is a or c.
            return possibleCommenters[Random.Range(0, possibleCommenters.Count)];
        } //we have commenters

        return "default";
    } //RandomCommenter

} //RivrUserList

[System.Serializable]
public class RivrUserData {
    public Sprite sprite;
    public string userKey;
    public string[] commentKeys;
} //RivrUserData

[System.Serializable]
public class RivrLikeType {
    public LikeType likeType;
    public Sprite sprite;
} //RivrLikeType

[System.Serializable]
public class RivrCaptionData {
    public string captionKey;
    public Vector2 range;
} //RivrCaptionData
