// Stand-in for uPromise (promises for Unity): Deferred, the resolving side of a Promise.
namespace uPromise
{
	public class Deferred
	{
		public Promise Promise { get; } = new Promise();

		public void Resolve(object value = null)
		{
			Promise.Settle(true, value);
		}

		public void Reject(object error)
		{
			Promise.Settle(false, error);
		}
	}
}
