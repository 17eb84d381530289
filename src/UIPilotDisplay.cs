/*
 * Looks up the avatar for the player's session and shows its UI portrait, or the general portrait
 * when none is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotDisplay : MonoBehaviour
{
    public Image PilotImage;

    public void SetPilotImage(PlayerData playerData)
    {
        var d = PilotDataManager.Instance.GetAvatarDataByID(playerData.SessionData.PlayerAvatarDataID);

        PilotImage.sprite = d.PlayerUIPortrait != null ? d.PlayerUIPortrait : d.Portrait;
    }
}
