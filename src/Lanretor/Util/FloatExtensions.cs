namespace Lanretor.Util
{
	public static class FloatExtensions
	{
		/// <summary>
		/// True when min &lt;= value &lt;= max.
		/// </summary>
		public static bool Contains(this float value, float min, float max)
		{
			return value >= min && value <= max;
		}
	}
}
