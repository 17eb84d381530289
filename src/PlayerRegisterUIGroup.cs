/*
 * Shows one player's registration slot. Setting CurrentState toggles the slot and its waiting and
 * registered children and writes the status text; setting PlayerNumber writes the player label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerRegisterUIGroup : MonoBehaviour {

    private const string REGISTERED_TEXT = "REGISTERED";
    private const string WAITING_TEXT = "WAITING...";
    private const string PLAYER_TEXT_PREFIX = "PLAYER ";

    public Text PlayerText;
    public Text StatusText;

    public GameObject RegisteredActiveObject;
    public GameObject WaitingActiveObject;

    [Header("Text Content")]
    public bool DoOverrideTextContent = false;
    public string OverrideRegisteredText = "Connected";
    public string OverrideWaitingText = "Disconnected";

    /// <summary>
    /// The setter does not run for this initial value, so the slot keeps its scene visibility until
    /// CurrentState is first assigned.
    /// </summary>
    State _currentState = State.Unavailable;
    public State CurrentState {
        get {
            return _currentState;
        }
        // Every assignment reapplies visibility, even for the same state. Unavailable hides the
        // whole object and leaves the text unchanged. The child objects are optional, but
        // StatusText must be set for the other two states, and the override texts are used only
        // when DoOverrideTextContent is on.
        set {
            _currentState = value;

            switch(_currentState) {
                case State.Unavailable:
                    gameObject.SetActive(false);
                    if(RegisteredActiveObject) {
                        RegisteredActiveObject.SetActive(false);
                    }
                    if(WaitingActiveObject) {
                        WaitingActiveObject.SetActive(false);
                    }
                    break;
                case State.Waiting:
                    gameObject.SetActive(true);

                    if(RegisteredActiveObject) {
                        RegisteredActiveObject.SetActive(false);
                    }
                    if(WaitingActiveObject) {
                        WaitingActiveObject.SetActive(true);
                    }

                    StatusText.text = DoOverrideTextContent ? OverrideWaitingText : WAITING_TEXT;
                    break;
                case State.Registered:
                    gameObject.SetActive(true);

                    if(RegisteredActiveObject) {
                        RegisteredActiveObject.SetActive(true);
                    }
                    if(WaitingActiveObject) {
                        WaitingActiveObject.SetActive(false);
                    }

                    StatusText.text = DoOverrideTextContent ? OverrideRegisteredText : REGISTERED_TEXT;
                    break;
            }
        }
    }

    private int _playerNumber;
    public int PlayerNumber {
        get {
            return _playerNumber;
        }
        set {
            // PlayerNumber is zero-based and shown one-based, so 0 gives "PLAYER 1"; PlayerText
            // must be assigned.
            _playerNumber = value;
            PlayerText.text = PLAYER_TEXT_PREFIX + (_playerNumber + 1).ToString();
        }
    }

    public enum State {
        Unavailable, Waiting, Registered,
    }
}
