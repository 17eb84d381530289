using UnityEngine;

/// <summary>
/// Manual test: F2 fades in and F3 fades out, each passing -1 as the duration to ScreenFadeManager.
/// </summary>
public class TestScreenFadeManager : MonoBehaviour
{
    public TestScreenFadeManager()
    {
            
    }

    // Use this for initialization
    void Start ()
    {
	
    }
	
    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.F2))
        {
            ScreenFadeManager.Instance.FadeIn(-1f);
        }
        else if (Input.GetKeyDown(KeyCode.F3))
        {
            ScreenFadeManager.Instance.FadeOut(-1f);
        }
    }
}
