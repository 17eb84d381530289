/*
 * Sets an Image's sprite to ActiveSprite or InactiveSprite according to the flag passed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageSwitchSprite : MonoBehaviour
{
    public Image UIImage;
    
    public Sprite ActiveSprite;
    public Sprite InactiveSprite;

    public void SetGraphicsActive(bool active)
    {
        UIImage.sprite = active ? ActiveSprite : InactiveSprite;
    }
}
