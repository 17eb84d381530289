/*
 * Weapon HUD slot that sets its icon, selection highlight and ammo text, either as current over
 * maximum or as an infinity symbol.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWeaponDisplay : MonoBehaviour
{
    public Image WeaponIcon;
    public Text AmmoText;
    public GameObject SelectionParent;

    public void SetIcon( Sprite iconSprite )
    {
        WeaponIcon.sprite = iconSprite;
    }

    public void SetSelected( bool selected )
    {
        SelectionParent.SetActive( selected );
    }

    public void SetToInfinity()
    {
        AmmoText.text = PlayerUIManager.Infinity;
    }

    public void UpdateValue( float currentValue , float maxValue )
    {
        // Format "0" shows whole numbers, so 12.6 and 30 display as 13/30.
        AmmoText.text = currentValue.ToString( "0" ) + "/" + maxValue.ToString( "0" );
    }
}
