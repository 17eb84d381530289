/*
 * Lets a Toggle drive a Button. When the toggle turns on, the button is shown selected, its click
 * event fires, and half a second later it is deselected. Turning the toggle off does nothing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIToggleButton : MonoBehaviour
{
    public Toggle ToggleToBind;
    public Button ButtonToBind;

	// Use this for initialization
	void Start()
    {
        ToggleToBind.onValueChanged.AddListener(OnToggleChanged);
	}

    void OnToggleChanged(bool value)
    {
        if (value)
        {
            ButtonToBind.OnSelect(null);
            ButtonToBind.onClick.Invoke();
            StartCoroutine(InvokeDeselect(0.5f));
        }
    }

    IEnumerator InvokeDeselect(float time)
    {
        yield return new WaitForSeconds(time);
        ButtonToBind.OnDeselect(null);
    }
}
