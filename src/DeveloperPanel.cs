/*
 * Base class for developer panels. SetupOnce wires the button to select this panel's index, while
 * the refresh and activate hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DeveloperPanel : MonoBehaviour
{
    [Header("Developer Panel")]
    public Button ActivationButton;

    public virtual void SetupOnce(DeveloperOptions options, int panelIndex)
    {
        ActivationButton.onClick.AddListener(() =>
        {
            options.ActivatePanel(panelIndex);
        });
    }

    public virtual void RefreshOnSceneChanged(DeveloperOptions options, int panelIndex)
    {

    }

    public virtual void Activate()
    {

    }
}
