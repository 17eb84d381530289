/*
 * Shows a hub screen with time frozen, displaying the shared key and credit counts, and Back
 * returns to GameStatePlaying. TravelToPoint sends the players through a portal transition to a
 * grid cell's arrival position. It hides the hub's sub-UIs and root after the screen fade time,
 * then switches to playing when the transition reports it is done.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameStateHub : UIGameStateSubstates
{
    [HeaderAttribute("Game State Hub")]
    public GameObject ActiveObject;
    [HeaderAttribute("Shared UI")]
    public Text KeyCountUIText;
    public Text MoneyUIText;

    private bool _isTravelling;

    private void GoToPlayingState()
    {
        GameLogic.Instance.ChangeState<GameStatePlaying>();
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);
        Time.timeScale = 0f;
        
        KeyCountUIText.text = PlayerReferenceManager.Instance.SharedPlayerKeyManager
                                                    .CurrentGalaxyPortalKeyCount.ToString();
        MoneyUIText.text = PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits.ToString();
        
        ActiveObject.SetActive(true);
        
        PostStateStart();
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);
        Time.timeScale = 1f;
        ActiveObject.SetActive(false);
    }

    protected override void CustomBack()
    {
        GoToPlayingState();
    }

    public void TravelToPoint(Point2Int id)
    {
        // Further travel requests are ignored until DoneTravelling clears the flag.
        if (_isTravelling)
            return;
        _isTravelling = true;
        Vector3 location = 
            GalaxyHexGridGeneration.Instance.GridCells.GetCell(id).CentralSituation.ArrivalGroup.GetInitialPositionForPlayer(0, 1);
        PortalTransitionManager.Instance.TravelToCoordinates(location, false, DoneTravelling, null, 0f);
        StartCoroutine(DeactivateObject());
    }

    private void DoneTravelling()
    {
        _isTravelling = false;
        GoToPlayingState();
    }

    private IEnumerator DeactivateObject()
    {
        // Waits in real time because timeScale is 0, letting the transition's fade cover the
        // screen before each sub-UI is torn down and the root hidden.
        yield return new WaitForSecondsRealtime(PortalTransitionManager.Instance.ScreenFadeTime);
        for (int i = 0; i < _abstractData.Length; i++)
        {
            CommonUIManager.Instance.UnSetup(_abstractData[i].Id, false, null);
        }
        ActiveObject.SetActive(false);
    }
}
