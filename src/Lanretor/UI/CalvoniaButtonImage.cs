/*
 * Button with serialized top and bottom images, a label and a separate image. SetSpriteOutline
 * applies a sprite pair and then sets the label colour, the outline colour and the image colour
 * from one CalvoniaButtonSpritesOutline.
 */
using UnityEngine;

namespace Lanretor.UI
{
	public class CalvoniaButtonImage : CalvoniaButton
	{
		[SerializeField] UnityEngine.UI.Image _topImage;
		[SerializeField] UnityEngine.UI.Image _bottomImage;
		[SerializeField] RectTransform _content;
		[SerializeField] UnityEngine.UI.Text _text;
		[SerializeField] UnityEngine.UI.Image _image;

		public UnityEngine.UI.Image TopImage { get{ return _topImage; } }
		public UnityEngine.UI.Image BottomImage { get{ return _bottomImage; } }

		public void SetSpriteOutline(CalvoniaButtonSpritesOutline outline)
		{
			SetSprite(outline);
			SetTextColor(outline.TextColor);
			SetOutlineColor(outline.OutlineColor);
			SetImageColor(outline.ImageColor);
		}

		public void SetSprite(CalvoniaButtonSprites sprite)
		{
			// Both image references must be assigned, because there is no null guard here.
			TopImage.sprite = sprite.TopSprite;
			BottomImage.sprite = sprite.BottomSprite;
		}

		public void SetText(string text)
		{
			if (_text != null) {
				_text.text = text;
			}
		}

		public void SetTextColor(Color color)
		{
			if (_text != null) {
				_text.color = color;
			}
		}

		public void SetOutlineColor(Color color)
		{
			if (_text != null) {
				// Requires an Outline component on the label's object, because the result of
				// GetComponent is used directly.
				_text.GetComponent<UnityEngine.UI.Outline>().effectColor = color;
			}
		}

		public void SetImageColor(Color color)
		{
			if (_image != null) {
				_image.color = color;
			}
		}
	}
}
