// Stand-in for the deltaDNA SDK (analytics): events and transactions are logged with Debug.Log
// and kept in DDNA.Instance.RecordedEvents until Player.Reset.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DeltaDNA
{
    public class DDNA
    {
        public static DDNA Instance { get; } = new DDNA();

        static DDNA()
        {
            Player.OnReset += () => Instance.RecordedEvents.Clear();
        }

        /// <summary>
        /// The events recorded since the last Player.Reset, oldest first.
        /// </summary>
        public List<GameEvent> RecordedEvents { get; } = new List<GameEvent>();

        public void RecordEvent(GameEvent gameEvent)
        {
            RecordedEvents.Add(gameEvent);
            Debug.Log("DeltaDNA event " + gameEvent.Name + " " + JsonConvert.SerializeObject(gameEvent.Parameters));
        }
    }

    public class GameEvent
    {
        public GameEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public GameEvent AddParam(string key, object value)
        {
            Parameters[key] = value;
            return this;
        }
    }

    public class Transaction : GameEvent
    {
        public Transaction(string name, string type, Product productsReceived, Product productsSpent) : base("transaction")
        {
            AddParam("transactionName", name).AddParam("transactionType", type);
            AddParam("productsReceived", productsReceived.Contents).AddParam("productsSpent", productsSpent.Contents);
        }

        public Transaction SetTransactionId(string transactionId)
        {
            AddParam("transactionID", transactionId);
            return this;
        }

        public Transaction SetReceipt(string receipt)
        {
            AddParam("transactionReceipt", receipt);
            return this;
        }
    }

    /// <summary>
    /// What a transaction gives or takes: real currency and items.
    /// </summary>
    public class Product
    {
        public Dictionary<string, object> Contents { get; } = new Dictionary<string, object>();

        /// <summary>
        /// The amount in the currency's minor units (cents); two decimals assumed.
        /// </summary>
        public static int ConvertCurrency(string code, decimal value)
        {
            return (int)(value * 100);
        }

        public Product SetRealCurrency(string currencyType, int amount)
        {
            Contents["realCurrency"] = new Dictionary<string, object> { { "realCurrencyType", currencyType }, { "realCurrencyAmount", amount } };
            return this;
        }

        public Product AddItem(string name, string type, int amount)
        {
            Contents["items"] = new Dictionary<string, object> { { "itemName", name }, { "itemType", type }, { "itemAmount", amount } };
            return this;
        }
    }
}
