/*
 * Colours and sprites of one Rivr profile theme, as picked by ThemeList.GetThemeForLevel. The
 * colour fields default to white or black, and the three sprites stay null until they are set in
 * the asset.
 */
using System;
using UnityEngine;

namespace RivrAPI
{
    [Serializable]
    public class ThemeData
    {
        public Color commentBackgroundColor = Color.white;
        public Color pictureCaptionColor = Color.black;
        public Color commentNameColor = Color.black;
        public Color commentMessageColor = Color.black;
        public Color emotesCountColor = Color.black;
        public Color characterNameColor = Color.white;
        public Color characterNameStrokeColor = Color.black;
        public Sprite backgroundSprite;
        public Sprite bannerSprite;
        public Sprite landingSprite;
    }
}
