using System.Collections.Generic;

namespace Lanretor.Util
{
	/// <summary>
	/// Picks one option with probability weight / total weight (UnityEngine.Random). GetOne gives
	/// default(T) when there are no options.
	/// </summary>
	public class WeightedRandomizer<T>
	{
		private readonly List<WeightedItem<T>> _items = new List<WeightedItem<T>>();
		private int _totalWeight;

		public void AddOption(T option, int weight)
		{
			AddItem(new WeightedItem<T> { item = option, weight = weight });
		}

		public void AddItem(WeightedItem<T> item)
		{
			_items.Add(item);
			_totalWeight += item.weight;
		}

		public T GetOne()
		{
			if (_totalWeight <= 0)
			{
				return default(T);
			}
			int roll = UnityEngine.Random.Range(0, _totalWeight);
			foreach (WeightedItem<T> item in _items)
			{
				if (roll < item.weight)
				{
					return item.item;
				}
				roll -= item.weight;
			}
			return default(T);
		}
	}
}
