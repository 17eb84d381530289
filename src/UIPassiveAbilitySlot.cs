/*
 * Holds the ability one slot shows; Setup sets it and the icon, and Unsetup clears the reference
 * but leaves the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPassiveAbilitySlot : MonoBehaviour
{
    public Image IconImage;

    [Header("Runtime")] 
    public AbstractPassiveAbility MyAbility;

    public void Setup(AbstractPassiveAbility ability)
    {
        MyAbility = ability;
        IconImage.sprite = ability.Icon;
    }

    public void Unsetup(AbstractPassiveAbility ability)
    {
        MyAbility = null;
    }
}
