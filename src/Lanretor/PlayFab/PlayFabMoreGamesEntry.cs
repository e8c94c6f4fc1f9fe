/*
 * One entry of the other-games list, with an icon sprite filled after loading.
 */
using UnityEngine;

namespace Lanretor.PlayFab
{
    public class PlayFabMoreGamesEntry : PlayFabEntry
    {
        public string name;
        public string description;
        public string storeURL;
        public string iconLink;
        public Sprite iconSprite;
    }
}
