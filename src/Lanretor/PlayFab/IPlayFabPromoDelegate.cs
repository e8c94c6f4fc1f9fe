using System;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// What the promo manager asks the game about the player's promo history.
    /// </summary>
    public interface IPlayFabPromoDelegate
    {
        int TimesPurchasedWithinTimePeriod(string setID, DateTime startDate, DateTime endDate);
        int GetLastActiveItemIndex(string setID);
    }
}
