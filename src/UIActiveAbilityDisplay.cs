/*
 * Shows an active ability's icon and cooldown progress. Setup takes the icon, caches its colour
 * and subscribes to the controller's cooldown event; UpdateCooldownDisplay dims the icon and shows
 * the fill while progress is below 1, and restores the icon when progress reaches 1. Unsetup
 * detaches and restores the cached colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIActiveAbilityDisplay : MonoBehaviour
{
    public Image IconImage;
    public Image ActivatedImage;
    public Slider SliderFill;

    private Color _cachedColor;
    private bool _onCooldown;

    public float OnCooldownOpacity = 0.5f;

    public void Setup(ActiveAbilityController abilityController)
    {
        IconImage.sprite = abilityController.CurrentActiveAbility.Icon;
        // The cached colour is the undimmed base that every dim and restore starts from, so it
        // must be taken before the first cooldown update.
        _cachedColor = IconImage.color;

        // Called once by hand so the display reflects the controller's present progress.
        UpdateCooldownDisplay(abilityController.ActiveAbilityProgress);
        abilityController.OnCooldownAmountChanged.AddListener(UpdateCooldownDisplay);
    }

    public void Unsetup(ActiveAbilityController abilityController)
    {
        abilityController.OnCooldownAmountChanged.RemoveListener(UpdateCooldownDisplay);
        _onCooldown = false;
        IconImage.color = _cachedColor;
    }

    public void UpdateCooldownDisplay(float fillAmount)
    {
        SliderFill.value = fillAmount;

        // Any progress below 1 counts as cooling down, e.g. 0.4 hides the activated image and
        // shows the slider fill.
        if (fillAmount < 1f)
        {
            // Dimming only happens on entering cooldown and always starts from the cached colour,
            // so repeated updates never compound it: alpha 1 with opacity 0.5 stays 0.5.
            if (!_onCooldown)
            {
                _onCooldown = true;
                {
                    Color cachedColorNew = _cachedColor;
                    cachedColorNew.a *= OnCooldownOpacity;
                    IconImage.color = cachedColorNew;
                }
            }
            ActivatedImage.gameObject.SetActive(false);
            SliderFill.targetGraphic.enabled = true;
        }
        else
        {
            if (_onCooldown)
            {
                _onCooldown = false;
                IconImage.color = _cachedColor;
            }
            ActivatedImage.gameObject.SetActive(true);
            SliderFill.targetGraphic.enabled = false;
        }
    }
}
