// Stand-in for uPromise (promises for Unity): Promise, Deferred, AllSequentially, Then, Finally.
// Settles synchronously: callbacks run when Resolve is called, or at once on a settled promise.
// An exception thrown by a Then callback is logged and rejects the chain, so Finally still runs.
using System;
using System.Collections.Generic;

namespace uPromise
{
	public class Promise
	{
		private enum State { Pending, Resolved, Rejected }

		private State _state;
		private object _value;
		private readonly List<Action> _callbacks = new List<Action>();

		/// <summary>Runs the steps one after another, each once the previous one resolved.</summary>
		public static Promise AllSequentially(params Func<Promise>[] steps)
		{
			Promise chain = Settled(true, null);
			var results = new object[steps.Length];
			for (int i = 0; i < steps.Length; i++)
			{
				int index = i;
				chain = chain.Then(_ => steps[index]().Then(value => { results[index] = value; }));
			}
			return chain.Then(_ => Settled(true, results));
		}

		public Promise Then(Action<object> onResolved)
		{
			return Then(value =>
			{
				onResolved(value);
				return Settled(true, value);
			});
		}

		public Promise Then(Func<object, Promise> onResolved)
		{
			var next = new Deferred();
			OnSettled(() =>
			{
				if (_state == State.Rejected)
				{
					next.Reject(_value);
					return;
				}
				Promise inner;
				try
				{
					inner = onResolved(_value) ?? Settled(true, null);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
					next.Reject(e);
					return;
				}
				inner.OnSettled(() => inner.SettleOther(next.Promise));
			});
			return next.Promise;
		}

		/// <summary>Runs on success (with the value) and on failure (with the error).</summary>
		public Promise Finally(Action<object> onSettled)
		{
			OnSettled(() =>
			{
				try
				{
					onSettled(_value);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			});
			return this;
		}

		internal void Settle(bool resolved, object value)
		{
			if (_state != State.Pending)
			{
				return;
			}
			_state = resolved ? State.Resolved : State.Rejected;
			_value = value;
			Action[] callbacks = _callbacks.ToArray();
			_callbacks.Clear();
			foreach (Action callback in callbacks)
			{
				callback();
			}
		}

		private void SettleOther(Promise other)
		{
			other.Settle(_state == State.Resolved, _value);
		}

		private void OnSettled(Action callback)
		{
			if (_state == State.Pending)
			{
				_callbacks.Add(callback);
			}
			else
			{
				callback();
			}
		}

		private static Promise Settled(bool resolved, object value)
		{
			var promise = new Promise();
			promise.Settle(resolved, value);
			return promise;
		}
	}
}
