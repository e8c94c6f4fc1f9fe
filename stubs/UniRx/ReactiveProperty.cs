// Stand-in for UniRx (Reactive Extensions for Unity): ReactiveProperty<T>, a value holder.
namespace UniRx
{
	public class ReactiveProperty<T>
	{
		public ReactiveProperty(T initialValue)
		{
			Value = initialValue;
		}

		public T Value { get; set; }
	}
}
