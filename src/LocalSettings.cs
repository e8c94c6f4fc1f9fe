/*
 * Holds per-device settings and Rivr posts grouped by character key. AddRivrPost goes through
 * GetRivrPostListForKey, which creates and stores an empty list the first time a key is used.
 * DeleteAllScreenshotPNGOnFile walks every list and removes each post's image file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Device settings and the Rivr posts of each character (oldest first).
/// </summary>
[Serializable]
public class LocalSettings
{
    /// <summary>
    /// Stored as the enum's int value so the field serializes as a plain number.
    /// </summary>
    public int actionControlScheme = (int)ActionControlScheme.Tap;
    public int interstitialAdCounter;
    public float dragSensitivity = 0.5f;
    public float bgmVolume = 1f;
    public float sfxVolume = 1f;
    public bool bgmOn = true;
    public bool sfxOn = true;
    public Dictionary<string, List<RivrPost>> rivrPosts = new Dictionary<string, List<RivrPost>>();

    public void AddRivrPost(RivrPost post, string charKey)
    {
        GetRivrPostListForKey(charKey).Add(post);
    }

    public List<RivrPost> GetRivrPostListForKey(string charKey)
    {
        List<RivrPost> posts;
        // Even a read of an unknown key adds an empty list, so the dictionary grows on lookups.
        if (!rivrPosts.TryGetValue(charKey, out posts))
        {
            posts = new List<RivrPost>();
            rivrPosts[charKey] = posts;
        }
        return posts;
    }

    /// <summary>
    /// Deletes the PNG of every stored post from persistentDataPath; the posts stay.
    /// </summary>
    public void DeleteAllScreenshotPNGOnFile()
    {
        foreach (List<RivrPost> posts in rivrPosts.Values)
        {
            foreach (RivrPost post in posts)
            {
                // The file name is the post's img plus ".png". A post whose file is already gone
                // is skipped.
                string path = Path.Combine(Application.persistentDataPath, post.img + ".png");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
    }
}
