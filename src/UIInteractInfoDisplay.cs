/*
 * Fills a Text with an info line followed by a usage hint; the default pickup hint uses rich-text
 * color markup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInteractInfoDisplay : MonoBehaviour
{
    public const string DefaultPickupHint = "\nPress <color=yellow>E</color> to pickup";

    public Text ContentText;
    
    public void Setup(string infoText, string usageHint = null)
    {
        // Only null selects the default hint; an empty string gives no hint.
        if (usageHint == null)
        {
            usageHint = DefaultPickupHint;
        }

        ContentText.text = infoText + usageHint;
    }
}
