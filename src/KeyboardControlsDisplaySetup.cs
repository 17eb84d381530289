/*
 * Fills a help panel at Start with one instantiated row per listed action, pairing the action's
 * name with its default keyboard key. Component switching expands into two rows of fixed text.
 * Movement shows a fixed key list in place of the mapped value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KeyboardControlsDisplaySetup : MonoBehaviour
{
    public RectTransform DisplayPrefab;
    public RectTransform DisplayParent;

    public ContextAction[] DisplayActions = new ContextAction[0];

    private void Start()
    {
        for (int i = 0; i < DisplayActions.Length; i++)
        {
            if (DisplayActions[i] == ContextAction.ComponentSwitching)
            {
                CreateText("Pick component slot", "1,2,3");
                CreateText("Switch component", "Scroll Wheel");
            }
            else
            {
                string actionName = DisplayActions[i].Name();
                string keyUsed = DefaultKeyboardActionMapping.Instance.Mapping.Get(DisplayActions[i]).ToString();
                if (DisplayActions[i] == ContextAction.Movement)
                {
                    keyUsed = "W, S, A, D";
                }
                CreateText(actionName, keyUsed);
            }

        }
    }

    void CreateText(string name, string input)
    {
        RectTransform rt = Instantiate<RectTransform>(DisplayPrefab, DisplayParent);
        rt.localScale = Vector3.one;
        // The prefab needs at least two TextMeshProUGUI components; the first one found takes the
        // name and the second takes the input text.
        var parts = rt.GetComponentsInChildren<TextMeshProUGUI>();
        parts[0].text = name;
        parts[1].text = input;
    }
}
