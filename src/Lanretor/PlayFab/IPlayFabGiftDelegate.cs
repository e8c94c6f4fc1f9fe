using System;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// What the gift manager asks the game about the player to decide which gifts are claimable.
    /// </summary>
    public interface IPlayFabGiftDelegate
    {
        bool HasClaimedGift(string giftID);
        string GetPlayFabId();
        int GetPurchaseCount();
        DateTime GetFirstLoginDate();
    }
}
