namespace Bribedex.Mobile
{
	/// <summary>
	/// Screen shapes as long side x short side; _39x18 is the tall "notch" phone shape.
	/// </summary>
	public enum AspectRatio
	{
		_4x3,
		_16x9,
		_18x9,
		_39x18
	}
}
