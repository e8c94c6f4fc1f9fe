/*
 * Builds DeltaDNA game events from an event name and caller parameters, optionally adding common
 * player fields, and records them through DDNA.Instance. Store purchases go through
 * RecordUnityTransaction instead, which adds the Unity IAP product's transaction id and receipt to
 * a "PURCHASE" transaction. The account age depends on a first-session time that is kept in
 * PlayerPrefs and written the first time it is needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DeltaDNA;
using Lanretor.Util;
using UnityEngine;

namespace Lanretor.Analytics
{
    /// <summary>
    /// Sends the game's analytics events and store purchases to DeltaDNA.
    /// </summary>
    public class DeltaDNAManager : SingletonBehaviour<DeltaDNAManager>
    {
        /// <summary>
        /// PlayerPrefs key holding the first-session time as a round-trip ("o") UTC string; it is
        /// written only when missing.
        /// </summary>
        const string FirstSessionKey = "ddna_first_session";

        /// <summary>
        /// The include flags add the common player fields: client version, account age in days,
        /// country and gender, language and locale.
        /// </summary>
        public void RecordEvent(string eventName, bool includeVersion, bool includeAccountAge, bool includeCountryAndGender, bool includeLanguageAndLocale, Dictionary<string, object> eventParameters)
        {
            GameEvent gameEvent = new GameEvent(eventName);
            // Caller parameters are added before the optional common fields; a null dictionary
            // adds none.
            AddParameters(gameEvent, eventParameters);
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (includeVersion)
            {
                gameEvent.AddParam("clientVersion", Application.version);
            }
            if (includeAccountAge)
            {
                gameEvent.AddParam("accountAge", AccountAgeInDays());
            }
            if (includeCountryAndGender)
            {
                // For culture "en-US" the parts are ["en","US"], so "US" is sent. A neutral
                // culture such as "en", or the invariant culture with its empty name, gives one
                // part, so "ZZ" is sent instead.
                string[] cultureParts = culture.Name.Split('-');
                gameEvent.AddParam("userCountry", cultureParts.Length > 1 ? cultureParts[cultureParts.Length - 1] : "ZZ").AddParam("userGender", "UNKNOWN");
            }
            if (includeLanguageAndLocale)
            {
                gameEvent.AddParam("userLanguage", culture.TwoLetterISOLanguageName).AddParam("userLocale", culture.Name);
            }
            DDNA.Instance.RecordEvent(gameEvent);
        }

        /// <summary>
        /// Records a real-money purchase with the store's transaction id and receipt.
        /// </summary>
        public void RecordUnityTransaction(string transactionName, UnityEngine.Purchasing.Product unityProduct, Product productsReceived, Product productsSpent, Dictionary<string, object> eventParameters)
        {
            Transaction transaction = new Transaction(transactionName, "PURCHASE", productsReceived, productsSpent);
            transaction.SetTransactionId(unityProduct.transactionID).SetReceipt(unityProduct.receipt);
            // Transaction is passed as a GameEvent here, so it gets the same parameter handling as
            // RecordEvent.
            AddParameters(transaction, eventParameters);
            DDNA.Instance.RecordEvent(transaction);
        }

        static void AddParameters(GameEvent gameEvent, Dictionary<string, object> eventParameters)
        {
            if (eventParameters == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> parameter in eventParameters)
            {
                gameEvent.AddParam(parameter.Key, parameter.Value);
            }
        }

        /// <summary>
        /// Days since the first session on this device, which is remembered in PlayerPrefs.
        /// </summary>
        static int AccountAgeInDays()
        {
            if (!PlayerPrefs.HasKey(FirstSessionKey))
            {
                // The first call on a device stores the current UTC time, so the account age
                // starts at 0.
                PlayerPrefs.SetString(FirstSessionKey, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
            }
            // RoundtripKind parses the stored value back as UTC, so the subtraction from UtcNow is
            // not shifted by the local time offset.
            DateTime first = DateTime.Parse(PlayerPrefs.GetString(FirstSessionKey), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            // The cast truncates partial days: a gap of 1.9 days gives 1, and 23 hours gives 0.
            return (int)(DateTime.UtcNow - first).TotalDays;
        }
    }
}
