using UnityEngine;

namespace Lanretor.Util
{
	/// <summary>
	/// Screen density in dots per inch. Falls back to DEFAULT_DPI when the device reports none, so
	/// centimetre conversions never divide by zero.
	/// </summary>
	public static class ScreenHelper
	{
		public const float DEFAULT_DPI = 326f;

		public static float PPI
		{
			get { return Screen.dpi > 0f ? Screen.dpi : DEFAULT_DPI; }
		}

		public static float XDPI
		{
			get { return PPI; }
		}

		public static float YDPI
		{
			get { return PPI; }
		}
	}
}
