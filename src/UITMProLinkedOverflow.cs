/*
 * Continues a TextMeshPro text that does not fit its box by copying the overflowing tail into
 * LinkedText. SetText regenerates the mesh before it reads the overflow index. Refresh instead
 * uses the index from the last mesh update, so its result reflects the layout only once the text
 * has been generated.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class UITMProLinkedOverflow : MonoBehaviour
{
    public TMP_Text LinkedText;
    private TMP_Text _myText;

    private void OnEnable()
    {
        if (_myText == null)
            _myText = GetComponent<TMP_Text>();
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        if (_myText == null)
            _myText = GetComponent<TMP_Text>();

        string myMessage = _myText.text;

        int linkedIndex = _myText.firstOverflowCharacterIndex;
        if (myMessage == null || linkedIndex < 0 || linkedIndex >= myMessage.Length)
        {
            LinkedText.SetText(string.Empty);
            return;
        }
        string substring = myMessage.Substring(linkedIndex);
        LinkedText.SetText(substring);
    }

    public void SetText(string s)
    {
        _myText.SetText(s);
        _myText.ForceMeshUpdate();

        int linkedIndex = _myText.firstOverflowCharacterIndex;
        if (linkedIndex >= 0 && linkedIndex < s.Length)
        {
            string substring = s.Substring(linkedIndex);
            TMP_CharacterInfo ci = _myText.textInfo.characterInfo[linkedIndex];
            // If the first overflowing character was drawn with a different font asset from the
            // component's own font, a font tag makes LinkedText use that same asset.
            if (ci.fontAsset != _myText.font)
            {
                substring = $"<font=\"{ci.fontAsset.name}\">" + substring;
            }
            LinkedText.SetText(substring);
        }
        else
        {
            LinkedText.SetText(string.Empty);
        }
    }
}
