/*
 * Shows on the arrival pillar whether a jump is possible. Setup swaps the sprite and recolors the
 * listed graphics from the flag and stores that flag, so ButtonClicked raises
 * OnButtonClickedNoJump only while jumping is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class MinimapArrivalPointPillar : MonoBehaviour
{
    public Image PillarImage;
    public Sprite NavigatableSprite, NonNavigatableSprite;

    public List<Graphic> GraphicsToColor = new List<Graphic>();
    public Color NavigatableColor = Color.white;
    public Color NonNavigatableColor = Color.black;

    [Header("Unity Events")]
    public UnityEvent OnButtonClickedNoJump = new UnityEvent();

    /// <summary>
    /// Starts true, so clicks raise nothing until Setup reports that a jump is blocked.
    /// </summary>
    bool _canJump = true;

    public void Setup(bool canJump)
    {
        _canJump = canJump;
        PillarImage.sprite = canJump ? NavigatableSprite : NonNavigatableSprite;
        Color color = canJump ? NavigatableColor : NonNavigatableColor;
        for (int i = 0; i < GraphicsToColor.Count; i++)
        {
            GraphicsToColor[i].color = color;
        }
    }

    public void ButtonClicked()
    {
        if (!_canJump)
        {
            OnButtonClickedNoJump.Invoke();
        }
    }
}
