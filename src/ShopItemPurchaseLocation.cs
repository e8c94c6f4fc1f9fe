/// <summary>
/// Where a purchase was made; stored in SkinPurchasedData.gameLocation.
/// </summary>
public enum ShopItemPurchaseLocation
{
    Shop,
    QuickShop
}
