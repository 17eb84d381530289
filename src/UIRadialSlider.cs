/*
 * Each frame moves Value toward TargetValue by at most UpdateSpeed per second and maps it into the
 * image's fillAmount between MinFillValue and MaxFillValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRadialSlider : MonoBehaviour
{
    public Image SliderImage;
    
    public float MaxFillValue;
    public float MinFillValue;

    public float TargetValue;
    public float UpdateSpeed;

    private float _value;
    
    public float Value
    {
        get { return _value; }
        set
        {
            _value = value;
            if (SliderImage)
            {
                // Linear mapping: with Min 0.1 and Max 0.6, a Value of 0.5 gives 0.5 × 0.5 + 0.1 =
                // 0.35.
                SliderImage.fillAmount = _value * (MaxFillValue - MinFillValue) + MinFillValue;
            }
        }
    }

    public void SetNewLerpValue(float value)
    {
        TargetValue = value;
    }

    void Update()
    {
        float delta = TargetValue - Value;
        if (delta != 0)
        {
            // Step toward the target, capped at the distance left so it cannot overshoot.
            delta = Mathf.Sign(delta) * Mathf.Min(Mathf.Abs(delta), Time.deltaTime * UpdateSpeed);

            Value += delta; // could result in bad float, -> 49.99999, 50.00001 when times are at 50%, Set value will itr. but wont be changed since delta = 0. However target value -0.00001f

            // Once the step is under 0.01, Value snaps exactly to the target so it stops on
            // TargetValue.
            if (Mathf.Abs(delta) < 0.01f)
            {
                Value = TargetValue;
            }
        }
    }
    
    /// <summary>
    /// In the editor, an unassigned SliderImage is filled from an Image on this same object.
    /// </summary>
    private void OnValidate()
    {
        if (SliderImage == null)
        {
            SliderImage = GetComponent<Image>();
        }
    }
}
