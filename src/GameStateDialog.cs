/*
 * Runs a modal dialog as a game state. Static OpenDialog fills the one registered GameStateDialog
 * with text and buttons and then switches to it, so SetupButtons runs before OnStateStart. Buttons
 * are pooled: new ones are created from the prefab only when more are needed, and surplus ones are
 * hidden. While the dialog is open, time is frozen and the default button is selected. Back, or an
 * optional countdown reaching zero, clicks the default button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameStateDialog : BackableGameState
{
    public GameObject ActiveObject;

    public Transform ButtonParent;
    public Button ButtonPrefab;
    
    public Text MainText;

    public GameObject TimeoutObject;
    public Text TimeoutText;
    
    private int _defaultButton;
    
    private bool _useTimeout;
    private float _timeoutTime;
    private Coroutine _timeoutRoutine;

    private AbstractMachineState _lastState;
    public AbstractMachineState LastState => _lastState;

    private List<Button> _existingButtons = new List<Button>();

    /// <summary>
    /// Button layouts with their default choice as the value: YES_NO_UNDERTEN is yes and no with a
    /// ten second countdown that ends on no.
    /// </summary>
    public enum OptionTemplate
    {
        YES_NO_UNDERTEN = 1
    }

    private void Awake()
    {
        ActiveObject.SetActive(false);
    }
    
    public static void OpenConfirmationDialog(AbstractMachineState sender, ConfirmationDialogueData data)
    {
        // Default choice 1 is the No button, so focus, Back and any timeout land on No. No returns
        // to the sender state.
        OpenDialog(data.Text + data.VariableTextSuffix, 1,
            new ButtonData {Text = data.YesOption, Callback = data.OnYes},
            new ButtonData {Text = data.NoOption, Callback = () =>
            {
                GameLogic.Instance.ChangeState(sender);
            }});
    }
    
    public static void OpenDialog(string mainText, int defaultChoice, params ButtonData[] buttonData)
    {
        OpenDialog(mainText, defaultChoice, -1f, buttonData);
    }
    
    /// <summary>
    /// Any timeout of zero or less disables the countdown, so -1 means no timeout.
    /// </summary>
    public static void OpenDialog(string mainText, int defaultChoice, float timeout = -1, params ButtonData[] buttonData)
    {
        GameStateDialog gameStateDialog = GameLogic.Instance.GetState<GameStateDialog>();
        gameStateDialog.SetupButtons(mainText, defaultChoice, timeout, buttonData);
        GameLogic.Instance.ChangeState<GameStateDialog>();
    }
    
    public void SetupButtons(string mainText, int defaultChoice, float timeout = -1, params ButtonData[] buttonData)
    {
        // The pool only grows. With 2 pooled buttons and 3 requested, one is created, and buttons
        // are never destroyed.
        if (_existingButtons.Count < buttonData.Length)
        {
            int toCreate = buttonData.Length - _existingButtons.Count;
            for (int i = 0; i < toCreate; i++)
            {
                Button instantiatedButton = Instantiate(ButtonPrefab, ButtonParent);
                instantiatedButton.transform.localScale = Vector3.one;
                _existingButtons.Add(instantiatedButton);
            }
        }

        for (int i = 0; i < _existingButtons.Count; i++)
        {
            if (buttonData.Length > i)
            {
                _existingButtons[i].gameObject.SetActive(true);
                _existingButtons[i].GetComponentInChildren<Text>(true).text = buttonData[i].Text;
                // The callback is copied to a local so the lambda captures this button's action.
                // Clearing the listeners first keeps a reused button from also firing the previous
                // dialog's callbacks.
                Action callback = buttonData[i].Callback;
                _existingButtons[i].onClick.RemoveAllListeners();
                _existingButtons[i].onClick.AddListener(()=>
                {
                    callback();
                });
            }
            else
            {
                _existingButtons[i].gameObject.SetActive(false);
            }
        }
        _defaultButton = defaultChoice;
        MainText.text = mainText;
        if (timeout > 0)
        {
            _timeoutTime = timeout;
            _useTimeout = true;
        }
        else
        {
            _useTimeout = false;
        }
    }

    /// <summary>
    /// The countdown runs on unscaled time since timeScale is 0, and the display rounds, so 9.6 s
    /// shows "10". When it reaches zero, Back clicks the default button.
    /// </summary>
    private IEnumerator TimeoutRoutine(float time)
    {
        while (time > 0)
        {
            TimeoutText.text = Mathf.RoundToInt(time).ToString();
            yield return null;
            time -= Time.unscaledDeltaTime;
        }
        Back();
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        // This stores the state that opened the dialog. The confirmation dialog's No returns to
        // the sender passed in, not to this value.
        _lastState = lastState;
        base.OnStateStart(lastState);
        
        Time.timeScale = 0f;
        
        
        ActiveObject.SetActive(true);
        // _defaultButton must index a pooled button, and Back uses the same index.
        EventSystem.current.SetSelectedGameObject(_existingButtons[_defaultButton].gameObject);
        if (_useTimeout)
        {
            TimeoutObject.SetActive(true);
            _timeoutRoutine = StartCoroutine(TimeoutRoutine(_timeoutTime));
        }
        else
        {
            TimeoutObject.SetActive(false);
        }
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);
        // The countdown is stopped so it cannot call Back after the dialog has closed.
        if (_timeoutRoutine != null)
        {
            StopCoroutine(_timeoutRoutine);
            _timeoutRoutine = null;
        }
        ActiveObject.SetActive(false);
        
        Time.timeScale = 1f;
    }

    protected override void Back()
    {
        _existingButtons[_defaultButton].onClick.Invoke();
    }
    
    public struct ButtonData
    {
        public string Text;
        public Action Callback;
    }
    
    [System.Serializable]
    public struct ConfirmationDialogueData
    {
        public string Text, VariableTextSuffix, YesOption, NoOption;
        public Action OnYes;
    }
}
