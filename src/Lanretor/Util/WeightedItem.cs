/*
 * Pairs an option with its integer weight, which defaults to one.
 */
using System;

namespace Lanretor.Util
{
	[Serializable]
	public class WeightedItem<T>
	{
		public T item;
		public int weight = 1;
	}
}
