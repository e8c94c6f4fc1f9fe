using UnityEngine;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// One title news item: the text and image links come from the news body (JSON), id and date
    /// from the news item itself. The textures and sprites are filled by the news frame.
    /// </summary>
    public class PlayFabNewsEntry : PlayFabEntry
    {
        public PlayFabArticleType articleType;
        public string thumbnailLink;
        public string fullImageLink;
        public string subtitle;
        public string shortTitle;
        public string longTitle;
        public string body;
        public string date;
        public Texture2D thumbnail;
        public Texture2D fullImage;
        public Sprite thumbnailSprite;
        public Sprite fullImageSprite;
    }
}
