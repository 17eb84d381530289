/*
 * Holds one footer entry's data and the display that shows its label, keyboard text and console
 * icons; each part is skipped when its reference is unassigned.
 */
using UnityEngine;
using UnityEngine.UI; 

[System.Serializable]
public class FooterUIEntityData
{
    public string InputActionText; 
    public ContextAction ActionToDisplay;
    /// <summary>
    /// Passed with ActionToDisplay to the InputHelper lookups; defaults to -1.
    /// </summary>
    public int Axis = -1; 
}

public class FooterUIEntityDisplay : MonoBehaviour
{
    public GameObject Parent;

    public Text InputActionText;
    public Image XboxInputMappingConsoleImage;
    public Image PSInputMappingConsoleImage;
    public Text PCInputMappingText;

    public GameObject PCInputMappingTextParent;

    public GameObject PCInputMappingSeparatorGameObject;

    public void SetActiveIcons(bool isActivePCMapping, bool isActivePSMapping, bool isActiveXboxMapping)
    {
        // PC text is toggled only when both the text and its parent object are assigned.
        if (PCInputMappingText && PCInputMappingTextParent)
        {
            PCInputMappingTextParent.SetActive(isActivePCMapping);
        }

        if (PSInputMappingConsoleImage)
        {
            // Console icons are hidden by deactivating the Image's parent object, not the Image
            // itself.
            PSInputMappingConsoleImage.transform.parent.gameObject.SetActive(isActivePSMapping);
        }

        if (XboxInputMappingConsoleImage)
        {
            XboxInputMappingConsoleImage.transform.parent.gameObject.SetActive(isActiveXboxMapping);
        }

        if (PCInputMappingSeparatorGameObject)
        {
            // The separator shows only when keyboard text sits next to at least one console icon:
            // PC on, PS off and Xbox on shows it, while PC off never does.
            PCInputMappingSeparatorGameObject.SetActive(isActivePCMapping && (isActivePSMapping || isActiveXboxMapping));
        }
    }

    public void SetIconsAndText(string inputActionText,string pcInputMappingText, Sprite psInputMappingConsoleIcon, Sprite xboxInputMappingConsoleIcon)
    {        
        if (InputActionText)
        {
            InputActionText.text = inputActionText;
        }

        if (PSInputMappingConsoleImage)
        {
            PSInputMappingConsoleImage.sprite = psInputMappingConsoleIcon;
        }

        if (XboxInputMappingConsoleImage)
        {
            XboxInputMappingConsoleImage.sprite = xboxInputMappingConsoleIcon;
        }

        if (PCInputMappingText)
        {
            PCInputMappingText.text = pcInputMappingText;
        }
    }
}
