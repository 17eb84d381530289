/*
 * Graphics settings page with a gamma slider and apply and reset buttons. Slider changes are
 * written straight into RuntimeGraphicsSettings. Apply opens a ten-second Accept/Cancel dialog;
 * either answer returns to the GameStateSettings state, and Accept also runs the base accept step.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicSettingsSubstate : BaseSettingsSubstate
{
    [Header("Graphics Substate Properties")]
    public Button ApplySettingsButton;
    public Button ResetSettingsButton;
    public Slider GammaSlider;

    public override void Initialize(AbstractGameStateSubstates container, AbstractStateContainer globalContainer)
    {
        base.Initialize(container, globalContainer);

        ApplySettingsButton.onClick.AddListener(ConfirmSettings);
        ResetSettingsButton.onClick.AddListener(ResetSettings);

        // The slider is set before its listener is attached, so showing the stored gamma does not
        // write it back.
        GammaSlider.value = RuntimeGraphicsSettings.Instance.GammaNormalized;

        GammaSlider.onValueChanged.AddListener(OnGammaValueChangedListener);
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);
    }

    private void OnGammaValueChangedListener(float value)
    {
        RuntimeGraphicsSettings.Instance.GammaNormalized = value;
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);

        if (ApplySettingsButton != null)
            ApplySettingsButton.onClick.RemoveListener(ConfirmSettings);
    }

    public void ResetSettings()
    {
        // Setting the slider value raises onValueChanged, so the default gamma reaches
        // RuntimeGraphicsSettings through the listener.
        GammaSlider.value = GraphicsSettings.Instance.DefaultGammaNormalized;
    }

    public void ConfirmSettings()
    {
        GameStateDialog.OpenDialog("Are you sure you want to make these changes?\n" + "All changes will be reverted when the time expires.",
            (int)GameStateDialog.OptionTemplate.YES_NO_UNDERTEN, 10f, new GameStateDialog.ButtonData
            {
                Text = "Accept",
                Callback = AcceptAppliedSettings
            },
            new GameStateDialog.ButtonData
            {
                Text = "Cancel",
                Callback = DiscardAppliedSettings
            });
    }

    public override void AcceptAppliedSettings()
    {
        base.AcceptAppliedSettings();

        GameLogic.Instance.ChangeState<GameStateSettings>();

        Debug.Log("Applied Settings");
    }

    public override void DiscardAppliedSettings()
    {
        // Unlike accept, this calls no base method; it only logs and returns to the settings
        // state.
        Debug.Log("Reseted Settings");

        GameLogic.Instance.ChangeState<GameStateSettings>();
    }

    public override void OnBack()
    {
    }
}
