/*
 * Serializable save records for promo sets and their items: dates kept as strings, purchase date
 * lists, and a set's last shown item index.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RMPromoItemData {
	public string ProductID;
	public string LastShownDate;
	public List<string> PurchaseDates = new List<string>();
}

[Serializable]
public class RMPromoSetData {
	public string SetID;
	public string LastShownDate;
	public int LastShownItemIndex;
	public List<string> PurchaseDates = new List<string>();
	public List<RMPromoItemData> Items = new List<RMPromoItemData>();
}
