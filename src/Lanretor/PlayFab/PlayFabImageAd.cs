using UnityEngine;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// The image ad of the title data key "ImageAd"; image is loaded from imageLink.
    /// </summary>
    public class PlayFabImageAd
    {
        public string id;
        public string imageLink;
        public string url;
        public Texture2D image;
    }
}
