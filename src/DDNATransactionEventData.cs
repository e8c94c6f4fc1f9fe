/*
 * A store purchase, with the DeltaDNA products received and spent and extra parameters.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class DDNATransactionEventData
{
    public string transactionName;
    public Product purchasedProduct;
    public DeltaDNA.Product productsReceived;
    public DeltaDNA.Product productsSpent;
    public Dictionary<string, object> eventParameters;
}
