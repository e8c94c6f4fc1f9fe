/// <summary>
/// How a skin was unlocked, reported in SkinUnlockedData.unlockMethod.
/// </summary>
public enum UnlockMethod
{
    Gachapon,
    PromoBundlePurchase,
    SinglePurchase
}
