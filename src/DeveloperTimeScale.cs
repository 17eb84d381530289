/*
 * Debug button that toggles Time.timeScale between 0 and 1 and relabels itself when the scale
 * crosses zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeveloperTimeScale : MonoBehaviour
{
    public Button ButtonToggleTimeScale;
    public Text Text;
    public string PauseTime = "PauseTime";
    public string ResumeTime = "ResumeTime";

    private float _lastTimeScale;

    public void OnEnable()
    {
        ButtonToggleTimeScale.onClick.AddListener(ToggleTime);
    }

    private void Update()
    {
        // The label changes only when the scale crosses zero, so it names what the next click will
        // do. _lastTimeScale starts at 0, so a running game shows PauseTime on the first frame.
        if(Time.timeScale != _lastTimeScale)
        {
            if(_lastTimeScale <= 0 && Time.timeScale > 0)
            {
                Text.text = PauseTime + " [" + Time.timeScale.ToString("0.00") + "]";
            }
            else if(_lastTimeScale > 0 && Time.timeScale <= 0)
            {
                Text.text = ResumeTime + " [" + Time.timeScale.ToString("0.00") + "]";
            }
            _lastTimeScale = Time.timeScale;
        }
    }

    private void ToggleTime()
    {
        if (Time.timeScale <= 0)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
    }
}
