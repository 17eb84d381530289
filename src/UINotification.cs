/*
 * Fills a notification view from NotificationData and shows each part only when it has data: text
 * when it is not null, the image when a sprite is given, and the progress bar when Progress is
 * zero or more. The sort order is always copied to the canvas.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UINotification : MonoBehaviour
{
	public TextMeshProUGUI Text;

	public Image Image;

	public Slider ProgressBar;

	public Canvas MyCanvas;

	public void Setup(InfoDisplayManager.NotificationData data)
	{
		if (data.Text != null)
		{
			Text.gameObject.SetActive(value: true);
			Text.text = data.Text;
		}
		else
		{
			Text.gameObject.SetActive(value: false);
		}
		if (data.Image != null)
		{
			Image.gameObject.SetActive(value: true);
			Image.sprite = data.Image;
		}
		else
		{
			Image.gameObject.SetActive(value: false);
		}
		if (data.Progress >= 0f)
		{
			ProgressBar.gameObject.SetActive(value: true);
			ProgressBar.value = data.Progress;
		}
		else
		{
			ProgressBar.gameObject.SetActive(value: false);
		}
		MyCanvas.sortingOrder = data.SortOrder;
	}

	/// <summary>
	/// Uses the same rule as Setup for negative values, but touches the bar only when its state or
	/// value actually changes.
	/// </summary>
	public void UpdateProgress(float progress)
	{
		if (progress >= 0f)
		{
			if (!ProgressBar.gameObject.activeSelf)
			{
				ProgressBar.gameObject.SetActive(value: true);
			}
			if (ProgressBar.value != progress)
			{
				ProgressBar.value = progress;
			}
		}
		else if (ProgressBar.gameObject.activeSelf)
		{
			ProgressBar.gameObject.SetActive(value: false);
		}
	}
}
