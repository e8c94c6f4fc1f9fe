using System.Collections;
using UnityEngine;

namespace Lanretor.Util
{
	/// <summary>
	/// A coroutine started on its owner that can be stopped by handle.
	/// </summary>
	public class Task
	{
		private readonly MonoBehaviour _owner;
		private readonly Coroutine _coroutine;

		public Task(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_coroutine = owner.StartCoroutine(routine);
		}

		public void Stop()
		{
			_owner.StopCoroutine(_coroutine);
		}
	}
}
