using UnityEngine;

namespace Lanretor.Util
{
	public static class Assertion
	{
		/// <summary>
		/// Logs the message as an error when the condition is false.
		/// </summary>
		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Debug.LogError(message);
			}
		}
	}
}
