/*
 * Shows an on/off state on a button: UpdateState stores it, picks DisabledStateColor when on, and
 * labels the opposite value, e.g. true gives "Set Invulnerable Override to False".
 */
using UnityEngine.UI;
using UnityEngine;

public class DeveloperPanelOverrideButton : MonoBehaviour
{
    public Image Image;
    public Button Button;
    public Text Text;

    public bool IsOn;

    public string Prefix = "Set ";
    public string Content = "Invulnerable Override";
    public string Suffix = " to ";

    public Color EnabledStateColor = Color.green;
    public Color DisabledStateColor = Color.red;

    public void UpdateState(bool newState)
    {
        IsOn             = newState;

        Image.color      = newState ? DisabledStateColor : EnabledStateColor;
        Text.text        = Prefix + Content + Suffix + (!newState);
    }
}
