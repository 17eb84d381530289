/*
 * Renders one ammo slot: a count text, a fill image, a selection highlight, flash tweens on each
 * update and on empty fire, and colour overrides for infinite ammo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIAmmoDisplay : MonoBehaviour
{
    public Image FilledImage;
    public Text AmmoText;
    public GameObject SelectionParent;
    public bool DisplayMaxValue;

    public SinglePhaseTweenColorGraphic FlashGraphic;
    public SinglePhaseTweenColorGraphic FlashNoAmmoGraphic;
    public List<UIColorOverride> InfiniteAmmoColorOverrides = new List<UIColorOverride>();

    private void OnEnable()
    {
        // GetComponentsInChildren includes this object and walks the hierarchy in order, so the
        // first tween found becomes the update flash and the second the no-ammo flash, replacing
        // any inspector assignments.
        SinglePhaseTweenColorGraphic[] graphics = GetComponentsInChildren<SinglePhaseTweenColorGraphic>();
        if (graphics.Length > 0) {
            FlashGraphic = graphics[0];

            if (graphics.Length > 1) {
                FlashNoAmmoGraphic = graphics[1];
            }
        }
    }

    public void FlashNoAmmo()
    {
        if (FlashNoAmmoGraphic)
        {
            FlashNoAmmoGraphic.StartTween();
        }
    }

    public void UpdateValue(float currentValue, float maxValue)
    {
        // The counts are rounded to whole numbers, e.g. 7.6 of 30 with DisplayMaxValue shows
        // "8/30" and fills about 0.25 of the image.
        AmmoText.text = currentValue.ToString("0") + (DisplayMaxValue ? "/" + maxValue.ToString("0") : string.Empty);
        FilledImage.fillAmount = currentValue / maxValue;

        // The flash replays on every value push, not only when the count drops.
        if (FlashGraphic != null) {
            FlashGraphic.StartTween();
        }
    }

    public void SetSelected(bool selected) {
        SelectionParent.SetActive(selected);
    }

    public void SetInfiniteAmmo(bool infinite) {
        for (int i = 0; i < InfiniteAmmoColorOverrides.Count; i++) {
            InfiniteAmmoColorOverrides[i].SetOverride(infinite);
        }
    }
}
