/*
 * Sets the sprite of an Image on the same object; Reset fills in the Image reference when the
 * component is added or reset in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class CustomChangeSpriteImage : MonoBehaviour
{
	public Image Image;

	private void Reset()
	{
		Image = GetComponent<Image>();
	}

	public void SetSprite(Sprite sprite)
	{
		Image.sprite = sprite;
	}
}
