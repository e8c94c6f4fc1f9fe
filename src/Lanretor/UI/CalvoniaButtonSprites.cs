/*
 * Serializable data holders for sprites and colours assigned in the inspector, exposed read-only
 * through properties.
 */
using UnityEngine;

namespace Lanretor.UI
{
	/// <summary>
	/// Top and bottom sprite pair that CalvoniaButtonImage.SetSprite puts on its two images.
	/// </summary>
	[System.Serializable]
	public class CalvoniaButtonSprites
	{
		[SerializeField] Sprite _topSprite;
		[SerializeField] Sprite _bottomSprite;

		public Sprite TopSprite { get { return _topSprite; } }
		public Sprite BottomSprite { get { return _bottomSprite; } }
	}

	/// <summary>
	/// Adds the text, outline and image colours that CalvoniaButtonImage.SetSpriteOutline applies.
	/// </summary>
	[System.Serializable]
	public class CalvoniaButtonSpritesOutline : CalvoniaButtonSprites
	{
		[SerializeField] Color _textColor;
		[SerializeField] Color _outlineColor;
		[SerializeField] Color _imageColor;

		public Color TextColor { get { return _textColor; } }
		public Color OutlineColor { get { return _outlineColor; } }
		public Color ImageColor { get { return _imageColor; } }
	}
}
