/*
 * Reads the player's input each frame through InputManager and turns it into calls on the player's
 * movement, weapon, weapon-component, ability and interaction systems. Cache must run before
 * Update, which uses the stored PlayerInterface and weapon system manager. Update does nothing
 * while timeScale is zero or CanAcceptInput is false. Otherwise it computes the facing and the
 * movement direction, handles firing and trigger release, boosts or steers, and sets the aim.
 * DidUseNoninteractingActions is cleared at the start of each active frame and set by any switch,
 * fire, boost, special or movement-button action. Stop zeroes movement and releases the trigger
 * from a coroutine at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using StatSystem;

public class PlayerInputController : MonoBehaviour, IInterfaceInitializable 
{
    public bool UseEventPointerCheck = true;
    private PlayerInterface _playerInterface;
	public bool AutoShoot = false;
	public bool ShootIgnoresRotation = false;
	public bool BoostToAim = false;
    public bool AimZeroPointToShipDirection = true;
	public bool RotateShipToAimingDirection = false;
    [Header("Input adjustment")]
    public bool LocalMovement = false;
    public bool UseMaxSpeedScaling = true;
    public AnimationCurve MaxSpeedScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public bool UseMaxAngularSpeedScaling = true;
    public AnimationCurve MaxAngularSpeedScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public bool UseAimAdjustInterpolation = false;
    public float AimInterpolationSpeed = 12f;

    public bool CanAcceptInput = true;
    public bool CanAcceptMovementInput = true;

	public PlayerWeaponSystemManager _weaponSystemManager;
	private bool _stopImmediate;
	public Vector3 Facing
    {
		get;
		protected set;
	}
    public bool DidUseNoninteractingActions;

    #region Static variables
    private const string INPUT_AXIS_SCROLLWHEEL_NAME = "Mouse ScrollWheel";
    private const float MIN_SCROLLWHEEL_DELTA = 0.1f;
    #endregion Static variables

    #region Member variables
    /// <summary>
    /// Time scale seen on the previous frame. Starting at −1 means the first frame is never treated
    /// as a drop to zero.
    /// </summary>
    private float _lastTimeScale = -1f;
    /// <summary>
    /// Interpolation start point for Facing. It is updated only while UseAimAdjustInterpolation is
    /// on and aim input is nonzero.
    /// </summary>
    private Vector2 _lastAimInput = Vector2.right;
    #endregion Member variables

    public void Cache(TargetInterface ownerInterface)
    {
		_playerInterface = ownerInterface as PlayerInterface;

        _weaponSystemManager = _playerInterface.PlayerWeaponSystemManager;

		Facing = Vector2.right;
    }

    public bool IsInteracting()
    {
        return InputManager.GetPlayerButtonDown(ContextAction.Interact, _playerInterface.PlayerID);
    }

    public void SetRotateShipToAimingDirection(bool value)
    {
        if (!value)
        {
            _playerInterface.EntityMovement.ResetTargetLookDirection();
        }

        RotateShipToAimingDirection = value;
    }

    #region Component Handling

    private void HandleKeyboardComponentSwitching()
    {
        var pwcm = _playerInterface.PlayerWeaponComponentManager;
        var scrolldelta = Input.GetAxis(INPUT_AXIS_SCROLLWHEEL_NAME);
        // A scroll step above 0.1 in either direction moves one weapon part. Only when the wheel
        // is idle are the number keys checked.
        if (Mathf.Abs(scrolldelta) > MIN_SCROLLWHEEL_DELTA)
        {
            DidUseNoninteractingActions = true;

            if (Mathf.Sign(scrolldelta) > 0)
            {
                pwcm.NextWeaponPart();
            }
            else
            {
                pwcm.PreviousWeaponPart();
            }
        }
        else
        {
            for (int i = 0; i < pwcm.SelectableSlotCount; ++i)
            {
                //Do Keypad
                if (Input.GetKeyDown((KeyCode)(49 + i)))
                {
                    pwcm.SelectSlotAtIndexZeroBased(i);
                    DidUseNoninteractingActions = true;
                    break;
                }
            }
        }
    }

    private void HandleGamepadComponentSwitching()
    {
        if (InputManager.GetPlayerButtonDown(ContextAction.ComponentSwitching, _playerInterface.PlayerID))
        {
            DidUseNoninteractingActions = true;

            var dpad = InputManager.GetPlayerVector(ContextAction.ComponentSwitching, _playerInterface.PlayerID);
            var pwcm = _playerInterface.PlayerWeaponComponentManager;

            // A mostly horizontal d-pad changes slot, and a mostly vertical one changes part. A
            // tie, including (0,0), falls to the vertical branch, where a non-positive y selects
            // the previous part.
            if (Mathf.Abs(dpad.x) > Mathf.Abs(dpad.y))
            {
                if (dpad.x > 0)
                {
                    pwcm.SelectNextSlot();
                }
                else
                {
                    pwcm.SelectPreviousSlot();
                }
            }
            else
            {
                if (dpad.y > 0)
                {
                    pwcm.NextWeaponPart();
                }
                else
                {
                    pwcm.PreviousWeaponPart();
                }
            }
        }
    }

    private void HandleComponentSwitchingInput()
    {
        // Only the player whose ID equals KeyboardPlayerNumber uses the scroll wheel and number
        // keys; every other player uses the gamepad.
        if (_playerInterface.PlayerID == InputManager.KeyboardPlayerNumber)
        {
            HandleKeyboardComponentSwitching();
        }
        else
        {
            HandleGamepadComponentSwitching();
        }
    }

    #endregion Component Handling

    private void Update()
    {
        float curtimescale = Time.timeScale;
        // On the first frame where time scale falls from positive to zero, this records the new
        // scale and returns. Later zero-scale frames fail the timeScale check below, so no input
        // is handled while paused.
        if (curtimescale <= 0f && _lastTimeScale > 0f)
        {
            _lastTimeScale = curtimescale;
            return;
        }

        if (CanAcceptInput)
        {
            if (Time.timeScale > 0f)
            {
                DidUseNoninteractingActions = false;

                HandleComponentSwitchingInput();

                Vector2 direction = Vector2.zero;

                Vector2 movement = InputManager.GetPlayerVector(ContextAction.Movement, _playerInterface.PlayerID);
                Vector2 aimInput = InputManager.GetPlayerVector(ContextAction.Aim, _playerInterface.PlayerID);

                if (UseAimAdjustInterpolation)
                {
                    if (aimInput != Vector2.zero)
                    {
                        // Lerp clamps its factor at 1. At 60 fps and speed 12 the factor is 0.2,
                        // so Facing moves a fifth of the way toward the stick each frame. A
                        // released stick leaves Facing where it was.
                        Facing = Vector2.Lerp(_lastAimInput, aimInput, Time.deltaTime * AimInterpolationSpeed);
                        _lastAimInput = Facing;
                    }
                }
                else
                {
                    if (aimInput == Vector2.zero)
                    {
                        // Without interpolation, a released stick makes Facing follow the ship's
                        // right vector.
                        aimInput = _playerInterface.ObjectTransform.right;
                    }

                    Facing = aimInput;
                }

                if (CanAcceptMovementInput)
                {
                    if (LocalMovement)
                    {
                        // localRight is Facing turned 90° clockwise, with its x mirrored for
                        // gamepad number 0. With Facing (0,1) and movement (1,0), gamepad 0 gives
                        // localRight (−1,0) and direction (1,0); other devices give (−1,0). The
                        // result is not normalized and scales with Facing's length.
                        Vector2 localRight = new Vector2(Facing.y, -Facing.x);
                        if (InputManager.GetPlayerGamepadNumber(_playerInterface.PlayerID) == 0)
                        {
                            localRight.x = -localRight.x;
                        }

                        direction = movement.y * (Vector2)Facing + (-movement.x) * localRight;
                    }
                    else
                    {
                        direction = InputManager.GetPlayerVector(ContextAction.Movement, _playerInterface.PlayerID);
                    }
                }

                if (CanAcceptMovementInput && InputManager.GetPlayerButtonDown(ContextAction.Movement, -1))
                {
                    DidUseNoninteractingActions = true;
                }

                bool isFiringAutomaticallyTriggered = false;
                // Without AutoShoot, a fire press triggers a shot. With AutoShoot, a press on the
                // aim input does instead.
                bool isFiringTriggered = !AutoShoot && InputManager.GetPlayerButtonDown(ContextAction.Fire, _playerInterface.PlayerID);
                if (AutoShoot)
                {
                    isFiringAutomaticallyTriggered = InputManager.GetPlayerButtonDown(ContextAction.Aim, _playerInterface.PlayerID);
                }

                if (isFiringTriggered || InputManager.GetPlayerButton(ContextAction.Fire, _playerInterface.PlayerID))
                {
                    DidUseNoninteractingActions = true;
                }

                if (isFiringTriggered || isFiringAutomaticallyTriggered)
                {
                    // The pointer check skips firing while the mouse is over an EventSystem
                    // object.
                    if (!UseEventPointerCheck || !EventSystem.current.IsPointerOverGameObject(-1))
                    {
                        if (_playerInterface.WeaponSystemManager.ActiveWeaponSystem != null && !_playerInterface.WeaponSystemManager.ActiveWeaponSystem.IsShooting)
                        {
                            // An empty weapon raises OnAttemptFireOutOfAmmo instead of pressing
                            // the trigger. The trigger is pressed only if the weapon is not
                            // already shooting.
                            if (!_playerInterface.WeaponSystemManager.ActiveWeaponSystem.HasAnyAmmo)
                            {
                                _playerInterface.PlayerWeaponSystemManager.OnAttemptFireOutOfAmmo.Invoke();
                            }
                            else
                            {
                                _playerInterface.WeaponSystemManager.PressTrigger();
                            }
                        }
                    }
                }

                // The trigger is released only when an active weapon system exists and is
                // shooting.
                if (_playerInterface.WeaponSystemManager.ActiveWeaponSystem != null && _playerInterface.WeaponSystemManager.ActiveWeaponSystem.IsShooting)
                {
                    // Which release counts depends on the mode: the fire button without AutoShoot,
                    // the aim input with it.
                    if ((!AutoShoot && !InputManager.GetPlayerButton(ContextAction.Fire, _playerInterface.PlayerID)) ||
                        (AutoShoot && !InputManager.GetPlayerButton(ContextAction.Aim, _playerInterface.PlayerID)))
                    {
                        _playerInterface.WeaponSystemManager.ReleaseTrigger();
                    }
                }

                if (InputManager.GetPlayerButtonDown(ContextAction.SwitchWeapon, _playerInterface.PlayerID))
                {
                    DidUseNoninteractingActions = true;
                    _playerInterface.PlayerWeaponSystemManager.NextWeapon();
                }

                if (CanAcceptMovementInput && InputManager.GetPlayerButtonDown(ContextAction.Nitro, _playerInterface.PlayerID))
                {
                    DidUseNoninteractingActions = true;

                    // The boost direction is the normalized Facing when BoostToAim is on.
                    // Otherwise it is the normalized movement direction, or the ship's right
                    // vector when there is no movement.
                    _playerInterface.EntityMovement.Boost(BoostToAim ? (Vector2)Facing.normalized : direction != Vector2.zero ? direction.normalized : (Vector2)_playerInterface.ObjectTransform.right);
                }
                else
                {
                    // This runs only on frames without a boost, so a boost frame leaves the
                    // previous target direction and speed scale unchanged.
                    _playerInterface.EntityMovement.SetTargetMovementDirection(direction);

                    if (UseMaxSpeedScaling)
                    {
                        // The stick's length is clamped to 0..1 before the curve lookup. A
                        // keyboard diagonal of length 1.41 reads as 1, and with the default
                        // ease-in-out curve a half-tilted stick gives 0.5.
                        _playerInterface.EntityMovement.MaxInternalSpeedScale = MaxSpeedScaleCurve.Evaluate(Mathf.Clamp01(movement.magnitude));
                    }
                    else
                    {
                        _playerInterface.EntityMovement.MaxInternalSpeedScale = 1f;
                    }
                }

                if (InputManager.GetPlayerButtonDown(ContextAction.Special, _playerInterface.PlayerID))
                {
                    DidUseNoninteractingActions = true;
                    _playerInterface.ActiveAbilityController.Apply();
                }

                if (RotateShipToAimingDirection)
                {
                    _playerInterface.EntityMovement.SetTargetLookDirection(Facing);

                    if (UseMaxAngularSpeedScaling)
                    {
                        // Angular speed scales with Facing's length, so a partly tilted aim stick
                        // turns the ship more slowly.
                        _playerInterface.EntityMovement.MaxAngularSpeedScale = MaxAngularSpeedScaleCurve.Evaluate(Mathf.Clamp01(Facing.magnitude));
                    }
                    else
                    {
                        _playerInterface.EntityMovement.MaxAngularSpeedScale = 1f;
                    }
                }

                if (ShootIgnoresRotation)
                {
                    // A near-zero Facing leaves the previous aim direction in place rather than
                    // aiming at nothing.
                    if (!Mathf.Approximately(Facing.sqrMagnitude, 0f))
                    {
                        _weaponSystemManager.SetAimDirection(Facing);
                    }
                }
                else
                {
                    // When shooting follows rotation, the weapon always aims along the ship's
                    // right vector.
                    _weaponSystemManager.SetAimDirection(_playerInterface.ObjectTransform.right);
                }

                if (InputManager.GetPlayerButtonDown(ContextAction.Interact, _playerInterface.PlayerID))
                {
                    _playerInterface.InteractionController.Interact();
                }

                if (InputManager.GetPlayerButton(ContextAction.Interact, _playerInterface.PlayerID))
                {
                    _playerInterface.InteractionController.InteractContinuous();
                }
            }
        }

        // Stored so the check at the top of the next frame can detect a drop to zero.
        _lastTimeScale = curtimescale;
    }

    public void Stop(bool stopImmediate = false)
    {
        // Kept in a field for the coroutine. A second Stop before the frame ends overwrites it.
        _stopImmediate = stopImmediate;
        if (stopImmediate)
        {
            // An immediate stop halts movement now. Otherwise EntityMovement.Stop is deferred to
            // the end of the frame, after the target direction is zeroed.
            _playerInterface.EntityMovement.Stop();
        }

        //We do this because boost will problem follow us around if we stop it on a stop frame
        //and so will angular movement
        StartCoroutine(StopAtTheFrameEnd());
    }

    private IEnumerator StopAtTheFrameEnd()
    {
        // Waits for the end of the frame, so the zeroing and release run after the current frame's
        // updates.
        yield return new WaitForEndOfFrame();

        _playerInterface.EntityMovement.SetTargetMovementDirection(Vector2.zero);

        if (_playerInterface.WeaponSystemManager.ActiveWeaponSystem != null && _playerInterface.WeaponSystemManager.ActiveWeaponSystem.IsShooting)
        {
            _playerInterface.WeaponSystemManager.ReleaseTrigger();
        }

        if (!_stopImmediate)
        {
            _playerInterface.EntityMovement.Stop();
        }
    }

    #region IInterfaceInitializable Members

    public void OnSetup()
    {
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    public void OnReset()
    {
    }

    #endregion IInterfaceInitializable Members
}
