/*
 * A Facebook purchase event: its amount, currency and extra parameters.
 */
using System.Collections.Generic;

public class FBTransactionEventData
{
    public float amount;
    public string currency;
    public Dictionary<string, object> eventParameters;
}
