using UnityEngine;
using UnityEngine.UI;

public class UISliderLagValue : MonoBehaviour
{
    public Slider Slider;

    public bool ShouldUpdate = false;

    public float TargetValue = 1;

    public float UpdateSpeed = 0.5f;

    public void SetNewTargetValue(float value, bool immediate)
    {
        TargetValue = value;
        ShouldUpdate = !immediate;

        // With no lag wanted the slider jumps at once and Update does nothing.
        if (immediate)
        {
            Slider.value = TargetValue; //instant value is faster when we dont need a bias
        }
    }

    void Update()
    {
        if (ShouldUpdate)
        {
            float delta = TargetValue - Slider.value;
            if (delta != 0)
            {
                delta = Mathf.Sign(delta)*Mathf.Min(Mathf.Abs(delta), Time.deltaTime*UpdateSpeed);

                Slider.value += delta; // could result in bad float, -> 49.99999, 50.00001 when times are at 50%, Set value will itr. but wont be changed so we also stop updating when below this threshold. However target value -0.00001f

                // Snaps when a step is tiny, which also ends the lag early on frames with a very
                // small deltaTime.
                if (Mathf.Abs(delta) < 0.0005f) //has to be low because health can be bigger than 100
                {
                    ShouldUpdate = false;
                    Slider.value = TargetValue;
                }
            }
        }
    }
}
