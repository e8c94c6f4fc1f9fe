/*
 * Serializable post and comment records: each post keeps its date as a fixed-format string, its
 * comments as character and message keys, and a running like count per LikeType.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class Comment {
    public string img;
    public string nameKey;
    public int messageKey;

    public Comment() {
        nameKey = "manley";
        messageKey = 1;
    }
    public Comment(string name, int message) {
        this.nameKey = name;
        this.messageKey = message;
    }
} //Comment

[Serializable]
public class RivrPost {
    public string dte;
    public string img;
    public string msg;
    public List<Comment> cmts;
    public Dictionary<LikeType, int> lks;
    public bool isIntro;

    public RivrPost() {
        // The escaped T and Z are written as literal letters, so GetDate must parse with this
        // exact pattern.
        dte = System.DateTime.Now.ToString("yyyy-MM-dd\\THH:mm:ss\\Z"); //Be very careful about the wide-variety of characters you pass into the ToString method.
        img = string.Empty;
        msg = string.Empty;
        cmts = new List<Comment>();
        lks = new Dictionary<LikeType, int>();
    }

    public RivrPost(System.DateTime postDate, string imageURL, string message, bool isIntro = false) {
        dte = postDate.ToString("yyyy-MM-dd\\THH:mm:ss\\Z"); //Be very careful about the wide-variety of characters you pass into the ToString method.
        img = imageURL;
        msg = message;
        cmts = new List<Comment>();
        lks = new Dictionary<LikeType, int>();
        this.isIntro = isIntro;
    }

    public void AddComment(string characterKey, int message) {
        cmts.Add(new Comment(characterKey, message));
    } //AddComment

    public void AddLike(LikeType likeType, int count) {
        // Adds to an existing tally instead of replacing it: AddLike(t, 3) then AddLike(t, 2)
        // leaves 5 for t.
        if (lks.ContainsKey(likeType)) {
            lks[likeType] += count;
        } else {
            lks.Add(likeType, count);
        }
    } //AddLike

    public System.DateTime GetDate() {
        // ParseExact with a null provider uses the current culture and throws FormatException if
        // dte does not match the pattern.
        return System.DateTime.ParseExact(dte, "yyyy-MM-dd\\THH:mm:ss\\Z", null);
    } //GetDate
} //RivrPost
