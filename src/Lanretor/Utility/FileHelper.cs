/*
 * Returns the path of Unity's per-app persistent data folder.
 */
using UnityEngine;

namespace Lanretor.Utility
{
	public static class FileHelper
	{
		public static string GetPersistentDataPath()
		{
			return Application.persistentDataPath;
		}
	}
}
