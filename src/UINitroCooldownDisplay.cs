/*
 * Shows a ratio as a row of images: whole segments are opaque, the next one is faded by the
 * fractional part and the rest are disabled. At a ratio of 0 or less the background and icon take
 * their inactive colors and the alpha tween is reset. At a ratio of 1 or more they take their
 * active colors, the tween starts, and OnFullEvent fires when the previous ratio was partial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UINitroCooldownDisplay : MonoBehaviour
{
    public List<Image> Images = new List<Image>();

    public SinglePhaseTweenAlphaGraphic AlphaTweenFull;

    public Graphic BackgroundGraphic;
    public Graphic IconGraphic;

    public Color ActiveBackgroundColor = Color.white;
    public Color InactiveBackgroundColor = Color.black;

    public Color ActiveIconColor = Color.black;
    public Color InactiveIconColor = Color.white;

    [HideInInspector]
    public float TestValue;

    /// <summary>
    /// -1 means no update yet, so a first update that is already full does not fire OnFullEvent.
    /// </summary>
    private float _oldPercentage = -1;

    public UnityEvent OnFullEvent = new UnityEvent();

    public bool ShouldCacheImagesInAwake = true;
    void Awake()
    {
        if (ShouldCacheImagesInAwake)
        {
            // Replaces the inspector list with every Image found in this object and its children,
            // in hierarchy order.
            Images = new List<Image>(GetComponentsInChildren<Image>());
        }
    }

    /// <summary>
    /// TestValue is used directly as the ratio, since the total is 1.
    /// </summary>
    public void ApplyTestValue()
    {
        UpdateValue(TestValue, 1);
    }

    private void UpdateColors(float percentageValue)
    {
        // Ratios strictly between 0 and 1 leave the colors and tween as the last boundary set
        // them.
        if (percentageValue <= 0)
        {
            BackgroundGraphic.color = InactiveBackgroundColor;
            IconGraphic.color = InactiveIconColor;
            
            AlphaTweenFull.StopTween();
            AlphaTweenFull.ResetInstant(true);
        }
        else if (percentageValue >= 1)
        {
            BackgroundGraphic.color = ActiveBackgroundColor;
            IconGraphic.color = ActiveIconColor;
            AlphaTweenFull.StartTween();

            // Example: 0.8 then 1 fires; 1 then 1 does not, and -1 then 1 does not.
            if (_oldPercentage > -1 && _oldPercentage < 1)
            {
                // Fires only on the transition into full.
                OnFullEvent.Invoke();//first one is junk. probably start
            }
        }

        _oldPercentage = percentageValue;
    }

    public void UpdateValue(float currentValue, float totalValue)
    {
        // A totalValue of 0 makes this ratio infinite, or NaN for 0/0.
        float percentageValue = currentValue/totalValue;
        int numberOfImages = Images.Count;

        // Example with 5 images at ratio 0.46: 5 × 0.46 = 2.3, so 2 whole segments and a remainder
        // of 0.3.
        int visibleImagesCount = Mathf.FloorToInt(numberOfImages * percentageValue);
        float remainder = (numberOfImages * percentageValue);

        if (visibleImagesCount == numberOfImages)
        {
            remainder = 1; //preventing 0 alpha countdown image when only one is left
        }
        else
        {
            remainder -= visibleImagesCount;
        }


        UpdateColors(percentageValue);

        visibleImagesCount++; //catching 0

        //itr and check against visibleImagesCount
        for (int i = 0; i < Images.Count; i++)
        {
            var image = Images[i];

            // Continuing the example: after the increment the count is 3, so images 0 and 1 are
            // opaque, image 2 has alpha 0.3, and images 3 and 4 are disabled. At ratio 1 the count
            // becomes 6, so no image is faded; at ratio 0 only image 0 is enabled, with alpha 0.
            bool enableImage = i < visibleImagesCount;
            
            if (image.enabled !=  enableImage)
            {
                image.enabled = enableImage;
            }

            if (enableImage)
            {
                if (image.color.a < 1)
                {
                    var c = image.color;
                    c.a = 1;
                    image.color = c;
                }
            }

            // The last enabled image takes the remainder alpha, replacing the opaque alpha set
            // just above.
            if (i == visibleImagesCount - 1)
            {
                var c = image.color;
                c.a = remainder;
                image.color = c;
            }
        }
    }
}
