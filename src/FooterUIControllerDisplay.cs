/*
 * One controller icon in the footer, shown as active or inactive either by swapping two child
 * objects or by toggling Parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class FooterUIControllerDisplay : MonoBehaviour
{
    public GameObject Parent;
    public Image GamepadIconImage;

    public bool UseInactiveAndActiveGameObject;

    public GameObject ActiveParent;
    public GameObject InactiveParent;

    /// <summary>
    /// In the non-swap mode, ActiveParent is forced on and InactiveParent off once, on the first
    /// SetActiveGamepad call.
    /// </summary>
    bool _isActiveAndInactiveParentSetted = false;

    public void SetIcons(Sprite sprite)
    {
        if (GamepadIconImage)
        {
            GamepadIconImage.sprite = sprite;
        }
    }

    public void SetActiveGamepad(bool isActive)
    {
        // Swap mode uses both ActiveParent and InactiveParent, with no null checks.
        if (UseInactiveAndActiveGameObject)
        {
            ActiveParent.SetActive(isActive);
            InactiveParent.SetActive(!isActive);
        }
        else
        {
            if (Parent)
            {
                if (!_isActiveAndInactiveParentSetted)
                {
                    if (InactiveParent) InactiveParent.SetActive(false);
                    if (ActiveParent) ActiveParent.SetActive(true);
                    _isActiveAndInactiveParentSetted = true;
                }

                Parent.SetActive(isActive);
            }
        }
    }
}
