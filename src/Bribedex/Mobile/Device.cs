using UnityEngine;

namespace Bribedex.Mobile
{
	public static class Device
	{
		private static readonly float[] Ratios = { 4f / 3f, 16f / 9f, 18f / 9f, 39f / 18f };

		/// <summary>
		/// The listed aspect ratio nearest to the long side over the short side.
		/// </summary>
		public static AspectRatio RatioForSize(int width, int height)
		{
			float ratio = (float)Mathf.Max(width, height) / Mathf.Min(width, height);
			int nearest = 0;
			for (int i = 1; i < Ratios.Length; i++)
			{
				if (Mathf.Abs(Ratios[i] - ratio) < Mathf.Abs(Ratios[nearest] - ratio))
				{
					nearest = i;
				}
			}
			return (AspectRatio)nearest;
		}
	}
}
