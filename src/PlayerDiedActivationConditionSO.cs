/*
 * Becomes satisfied on any player death reported by the player reference manager. The flag is
 * cleared on setup and reset.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Achievements/PlayerDiedActivationConditionSO", fileName = "PlayerDiedActivationConditionSO")]
public class PlayerDiedActivationConditionSO : AbstractActivationConditionSO
{
    public bool DidDie;

    public PlayerDiedActivationConditionSO()
    {
    }

    public override bool IsSatisfied()
    {
        return DidDie;
    }

    public override void CustomSetup()
    {
        DidDie = false;
        PlayerReferenceManager.Instance.OnPlayerDied.AddListener(OnPlayerDiedListener);
    }

    /// <summary>
    /// The PlayerData argument is not inspected, so the death of any player counts.
    /// </summary>
    private void OnPlayerDiedListener(PlayerData data)
    {
        DidDie = true;
        Satisfy();
    }

    public override void CustomUnsetup()
    {
        PlayerReferenceManager.Instance.OnPlayerDied.RemoveListener(OnPlayerDiedListener);
    }

    public override void CustomReset()
    {
        base.CustomReset();
        DidDie = false;
    }
}
