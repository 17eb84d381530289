/*
 * Drives the settings screens with key presses at absolute frames. ToSettings opens settings by
 * frame 45, and E moves to the next tab. Each test reads a tab through Page, which casts the
 * substate that GameStateSettings holds for the given type. It then checks where the chosen value
 * lands: colour grading, the audio mixer, camera shake or the bindings shown. It also checks what
 * SaveLoadManager.Load finds in storage, some of it after StandIn.Quit and a fresh Start. Because
 * all frames are absolute, each test's later key strings continue the timeline from where the
 * previous Run stopped.
 */
using System.Linq;
using Belvaren.UI.InputSettings;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Settings from the menu (open at frame 45); E switches to the next tab.</summary>
    public class SettingsTests : World
    {
        /// <summary>
        /// The trailing comma lets callers append their own keys straight after it.
        /// </summary>
        private const string ToSettings = "Return@30,DownArrow@40,DownArrow@42,Return@45,";

        private static GameStateSettings Settings { get { return GameLogic.Instance.GetState<GameStateSettings>(); } }

        /// <summary>
        /// Throws an InvalidCastException if GetState returns a substate of another type.
        /// </summary>
        private static T Page<T>() where T : BaseGameSubstate { return (T)Settings.GetState(typeof(T)); }

        [Fact]
        public void GammaReachesTheColourGradingAndApplyAsksWithACountdown()
        {
            Start();
            // RightArrow at 55 changes the focused option; the gamma checks below hold for
            // whatever value the slider then has.
            Run(60, ToSettings + "RightArrow@55");
            GraphicSettingsSubstate graphics = Page<GraphicSettingsSubstate>();
            float gamma = RuntimeGraphicsSettings.Instance.Gamma;
            // Gamma is the slider's value mapped into the range: for example, a range of 0.5 to
            // 1.5 with the slider at 0.5 gives 1.0.
            Assert.Equal(Mathf.Lerp(GraphicsSettings.Instance.GammaRange.x, GraphicsSettings.Instance.GammaRange.y, graphics.GammaSlider.value), gamma, 4);
            // The log wheel's power alpha carries the same value, so the change reaches the
            // camera's colour grading.
            Assert.Equal(gamma, CameraManager.Instance.CurrentPPFXData.MainCameraProfile.colorGrading.settings.colorWheels.log.power.a);

            Run(10, "DownArrow@62,Return@65");
            GameStateDialog dialog = Assert.IsType<GameStateDialog>(GameLogic.Instance.CurrentState);
            Assert.True(dialog.TimeoutObject.activeSelf);
            // The countdown starts at 10; 300 frames later it reads 5, which is 60 frames a
            // second, and 310 more frames pass its end and return to settings.
            Assert.Equal("10", dialog.TimeoutText.text);

            Run(300);
            Assert.Equal("5", dialog.TimeoutText.text);

            Run(310);
            Assert.IsType<GameStateSettings>(GameLogic.Instance.CurrentState);

            // Back returns to the menu that opened settings, not to the dialog settings opened.
            Run(10, "Escape@690");
            Assert.IsType<GameStateMenu>(GameLogic.Instance.CurrentState);
        }

        [Fact]
        public void AudioSlidersSetTheMixerAndAreSavedWhenTheTabIsLeftAndLoadedAfterARestart()
        {
            Start();
            // E at 50 opens the audio tab, DownArrow reaches the master slider and the two
            // LeftArrows lower it.
            Run(70, ToSettings + "E@50,DownArrow@55,LeftArrow@60,LeftArrow@62");
            float master = Page<AudioSettingsSubstate>().AudioSliders[0].Slider.value;
            Assert.NotEqual(0.75f, master);
            // Two steps down from 75 %, the slider's state display shows its step, 50 %.
            Assert.Equal("50 %", Page<AudioSettingsSubstate>().AudioSliders[0].Slider.GetComponent<UISliderStateDisplay>().StatusText.text);
            AudioMixerDataManager mixers = AudioMixerDataManager.Instance;
            mixers.MasterAudioMixer.GetFloat("MasterVolume", out float db);
            // The mixer's MasterVolume holds the slider's linear value converted to decibels.
            Assert.Equal(mixers.LinearToDecibel(master), db, 3);
            // While the tab stays open nothing has been saved yet, so Load reports no audio key.
            Assert.False(SaveLoadManager.Load(SaveLoadDataManager.AUDIO_KEY, out DictionaryExtension.SerializableKeyValuePair<string, float>[] saved, false));

            // Leaving the tab with E is what writes the audio key.
            Run(10, "E@75");
            Assert.True(SaveLoadManager.Load(SaveLoadDataManager.AUDIO_KEY, out saved, false));
            StandIn.Quit();

            Start();
            Run(5);
            // The true asks for the group volume as a linear value, so it matches the slider value
            // saved before the restart.
            Assert.Equal(master, AudioRuntimeManager.Instance.GetAudioMixerGroupVolumeByID("Master", true), 3);
        }

        [Fact]
        public void MuteInBackgroundOffIsShownAfterARestartAndKeepsTheSoundWhenFocusIsLost()
        {
            Start();
            Run(60, ToSettings + "E@50,RightArrow@55");
            // RightArrow at 55 moves the selector to state 1, which the test treats as mute in
            // background being off.
            Assert.Equal(1, Page<AudioSettingsSubstate>().MuteInBackgroundSelector.CurrentState);
            // Leaving the tab saves the choice before the quit.
            Run(10, "E@65");
            StandIn.Quit();

            Start();
            Run(60, ToSettings + "E@50");
            Assert.Equal(1, Page<AudioSettingsSubstate>().MuteInBackgroundSelector.CurrentState);
            AudioMixerDataManager.Instance.MasterAudioMixer.GetFloat("MasterVolume", out float before);
            StandIn.SetFocus(false);
            AudioMixerDataManager.Instance.MasterAudioMixer.GetFloat("MasterVolume", out float master);
            // With the option off, losing focus leaves the master volume unchanged.
            Assert.Equal(before, master);
        }

        [Fact]
        public void TheAudioTabsOptionAndSliderPlayTheirUISounds()
        {
            Start();
            AudioSource sfx = AudioRuntimeManager.Instance.GetAudioSourceRuntimeByID("SFX_Group_ToSlider").AudioSource;
            Run(56, ToSettings + "E@50,RightArrow@55");
            Assert.Equal(1, Page<AudioSettingsSubstate>().MuteInBackgroundSelector.CurrentState);
            // Changing the option plays UICancel.
            Assert.Equal("UICancel", sfx.OneShotsPlayed.Last().name);

            // The slider moves in tenths; the first step down leaves the step last sounded (on the
            // way up to 75 % when the tab opened), so the second one sounds.
            Run(40, "DownArrow@70,LeftArrow@80,LeftArrow@90");
            // Two steps down from 0.75 give 0.65 and then 0.55.
            Assert.Equal(0.55f, Page<AudioSettingsSubstate>().AudioSliders[0].Slider.value, 3);
            Assert.Equal("UISelect", sfx.OneShotsPlayed.Last().name);
        }

        [Fact]
        public void GameplayAndPlayerOptionsAreSavedAndTheShakeSliderSetsTheShakeScale()
        {
            Start();
            // Gameplay tab: vibration off for player 1, then the camera shake slider one step left.
            Run(100, ToSettings + "E@50,E@55,DownArrow@60,RightArrow@62,DownArrow@64,DownArrow@66,DownArrow@68,DownArrow@70,DownArrow@72,DownArrow@74,LeftArrow@76");
            RuntimeGameplaySettings gameplay = RuntimeGameplaySettings.Instance;
            // Unlike the audio tab, the gameplay settings are already in storage while the tab is
            // still open.
            Assert.True(SaveLoadManager.Load(SaveLoadDataManager.RUNTIME_GLOBAL_GAMEPLAY_SETTINGS_KEY, out RuntimeGameplaySettings saved, false));
            Assert.Equal(gameplay.CameraShakeScaleNormalized, saved.CameraShakeScaleNormalized);
            // A normalized scale above zero gives a positive shake value.
            Assert.True(gameplay.CameraShakeScaleValue > 0f);

            // Holding LeftArrow for 130 frames drives the slider to its minimum, where the shake
            // value is 0.
            Run(155, "LeftArrow@110-240");
            Assert.Equal(0f, gameplay.CameraShakeScaleValue);

            Run(10, "E@260");
            Assert.True(SaveLoadManager.Load(SaveLoadDataManager.PLAYER_GAMEPLAY_SETTINGS_KEY, out DictionaryExtension.SerializableKeyValuePair<int, PlayerData.PlayerGameplaySettings>[] players, false));
            // Player 1 on screen is index 0 in the saved pairs.
            Assert.False(players.Single(p => p.Key == 0).Value.ControllerVibration);

            // Player 2 picked, the tab left and entered again: it edits and shows Player 1.
            Run(30, "Q@270,RightArrow@275,E@280,Q@285");
            Assert.Equal(0, Page<GameplaySettingsSubstate>().PlayerSelection.CurrentState);
        }

        [Fact]
        public void InputShowsTheSelectedPlayersBindingsAndResetSavesTheDefaults()
        {
            Start();
            Run(35, "Return@30");
            // Rebinds player 0's keyboard Fire through the API before the menu is opened, so the
            // input tab must show F.
            InputRebindingManager.RebindKeyboardAction(0, ContextAction.Fire, SubcontextAction.Button, KeyCode.F);
            // Return at 45 opens settings, and the three presses of E step through to the input
            // tab.
            Run(35, "DownArrow@40,DownArrow@42,Return@45,E@50,E@55,E@60");
            KeyBindingOptionController fire = Page<InputSettingsSubstate>().GetComponentsInChildren<KeyBindingOptionController>().First(o => o.Label.text == "Fire");
            Assert.Equal("F", fire.KeyboardText.text);
            // Only the keyboard binding changed, so the pad's Fire stays RT.
            Assert.Equal("RT", fire.JoystickText.text);
            KeyboardControlsDisplaySetup shown = Page<InputSettingsSubstate>().GetComponentInChildren<KeyboardControlsDisplaySetup>();
            // Each row's texts are joined with ": ", so a label and its keys read as one string.
            Assert.Equal(new[] { "Move: W, S, A, D", "Fire: LMB", "Special ability: RMB/Q", "Boost: Space/L. Shift", "Interact: E", "Pick component slot: 1,2,3", "Switch component: Scroll Wheel", "Map: Tab/M" },
                shown.DisplayParent.Cast<Transform>().Select(row => string.Join(": ", row.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text))));

            // RightArrow selects the next player, who has the default LMB; LeftArrow at 85 goes
            // back to player 0 and F.
            Run(10, "RightArrow@75");
            Assert.Equal("LMB", fire.KeyboardText.text);

            Run(8, "LeftArrow@85");
            Assert.Equal("F", fire.KeyboardText.text);

            // DownArrow and Return reset the bindings: player 0's Fire shows LMB again, and both
            // maps are saved with the defaults.
            Run(12, "DownArrow@90,Return@95");
            Assert.Equal("LMB", fire.KeyboardText.text);
            Assert.True(SaveLoadManager.Load(SaveLoadDataManager.KEYBOARD_BINDING_MAP_KEY, out DictionaryExtension.SerializableKeyValuePair<int, KeyboardInputActionMapping>[] keyboard, false));
            Assert.Equal(XMLUtility.ToXML(DefaultKeyboardActionMapping.Instance.Mapping), XMLUtility.ToXML(keyboard.Single(p => p.Key == 0).Value));
            Assert.True(SaveLoadManager.Load(SaveLoadDataManager.GAMEPAD_BINDING_MAP_KEY, out DictionaryExtension.SerializableKeyValuePair<int, GamepadInputActionMapping>[] pads, false));
            Assert.Equal(XMLUtility.ToXML(DefaultGamepadActionMapping.Instance.Mapping), XMLUtility.ToXML(pads.Single(p => p.Key == 0).Value));
        }
    }
}
