using System;
using UnityEngine;

namespace Lanretor.Monetization
{
    /// <summary>
    /// A store product the shop sells; name is a localization key, priceString the price shown
    /// when the store gives none.
    /// </summary>
    [Serializable]
    public class InAppData
    {
        public string name;
        public int quantity;
        public string priceString;
        public Sprite image;
        public string productID;
    }
}
