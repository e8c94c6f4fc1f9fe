using UnityEngine.Purchasing;

/// <summary>
/// A payload of a real-money purchase: besides its events it gives a DeltaDNA transaction (the
/// store product received for its price) and a Facebook purchase. Both are null without a store
/// product (a purchase granted by DummyPurchase).
/// </summary>
public abstract class TransactionAnalyticsData : AnalyticsData
{
    protected readonly Product product;

    protected TransactionAnalyticsData(Product product)
    {
        this.product = product;
    }

    public DDNATransactionEventData GetDDNATransactionEvent()
    {
        if (product == null)
        {
            return null;
        }

        ProductMetadata metadata = product.metadata;
        return new DDNATransactionEventData
        {
            transactionName = EventName,
            purchasedProduct = product,
            productsReceived = new DeltaDNA.Product().AddItem(product.definition.id, EventName, 1),
            productsSpent = new DeltaDNA.Product().SetRealCurrency(metadata.isoCurrencyCode, DeltaDNA.Product.ConvertCurrency(metadata.isoCurrencyCode, metadata.localizedPrice)),
            eventParameters = GetParameters()
        };
    }

    public FBTransactionEventData GetFBTransactionEvent()
    {
        if (product == null)
        {
            return null;
        }

        return new FBTransactionEventData
        {
            amount = (float)product.metadata.localizedPrice,
            currency = product.metadata.isoCurrencyCode,
            eventParameters = GetParameters()
        };
    }
}
