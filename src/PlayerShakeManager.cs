/*
 * Turns damage to the player into controller rumble. OnSetup subscribes to health-change attempts,
 * and each negative change queues a timed shake: the shield shake if shield remains, otherwise the
 * damage shake. Update sums all running shakes into left and right motor strengths, drops finished
 * ones and sends the clamped result. Pausing or turning off UseControllerShake sends zero, and
 * disabling the component stops rumble.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerShakeManager : MonoBehaviour, IInterfaceInitializable
{
    [System.Serializable]
    public struct ControllerShakeDefinition
    {
        public float ShakeTime;
        public float ShakeStrength;
        public AnimationCurve ShakeOverTime;
        /// <summary>
        /// -1 puts the shake on the left motor, 1 on the right, and 0 drives both at full strength.
        /// </summary>
        [Range(-1, 1)] public float ShakeDirection;
    }

    public bool UseControllerShake = true;
    public ControllerShakeDefinition ShieldDamageShake;
    public ControllerShakeDefinition DamageRecievedShake;

    [System.Serializable]
    public struct ControllerShake
    {
        public ControllerShakeDefinition Definition;
        public float StartTime;
    }

    /// <summary>
    /// Running shakes with their start times; Update removes each one once its duration has passed.
    /// </summary>
    List<ControllerShake> _activeShakes = new List<ControllerShake>();

    private PlayerInterface _playerInterface;

    public void Cache(TargetInterface ownerInterface)
    {
        _playerInterface = ownerInterface as PlayerInterface;
    }

    public void OnReset()
    {
    }

    public void OnSetup()
    {
        _playerInterface.DamageReciever.OnChangeHealthAttempt.AddListener(OnChangeHealthAttemptListener);
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    void OnDisable()
    {
        StopAllShakes();
    }

    private void StopAllShakes()
    {
        InputManager.StopRumble();
    }

    private void Update()
    {
        if (Time.timeScale > 0)
        {
            float rightValue = 0;
            float leftValue = 0;

            for (int i = _activeShakes.Count - 1; i >= 0; i--)
            {
                // Fraction of the shake elapsed. A shake started at 2.0 with ShakeTime 0.5 reads
                // 0.5 at time 2.25 and is removed from 2.5 on.
                float completionRatio = (Time.time - _activeShakes[i].StartTime) / _activeShakes[i].Definition.ShakeTime;
                if (completionRatio >= 1)
                {
                    _activeShakes.RemoveAt(i);
                }
                else
                {
                    float strength = _activeShakes[i].Definition.ShakeStrength *
                                     _activeShakes[i].Definition.ShakeOverTime.Evaluate(completionRatio);

                    // For a nonzero direction the two motors share the strength. Direction 0.25
                    // with strength 0.8 gives right 0.2 and left 0.6.
                    if (_activeShakes[i].Definition.ShakeDirection > 0)
                    {
                        rightValue += strength * _activeShakes[i].Definition.ShakeDirection;
                        leftValue += strength * (1f - _activeShakes[i].Definition.ShakeDirection);
                    }
                    else if (_activeShakes[i].Definition.ShakeDirection < 0)
                    {
                        leftValue += -strength * _activeShakes[i].Definition.ShakeDirection;
                        rightValue += strength * (1f + _activeShakes[i].Definition.ShakeDirection);
                    }
                    else
                    {
                        leftValue += strength;
                        rightValue += strength;
                    }
                }
            }

            if (UseControllerShake)
            {
                // Overlapping shakes can sum past 1, so each motor value is clamped.
                InputManager.SetRumble(_playerInterface.PlayerID, Mathf.Clamp01(leftValue), Mathf.Clamp01(rightValue));
            }
            else
            {
                InputManager.SetRumble(_playerInterface.PlayerID, 0, 0);
            }
        }
        else
        {
            // While paused the shake list is not walked, so finished shakes stay queued until time
            // runs again.
            InputManager.SetRumble(_playerInterface.PlayerID, 0, 0);
        }
    }

    private void Shake(ControllerShakeDefinition def)
    {
        // StartTime uses Time.time, the same clock Update measures elapsed time against.
        _activeShakes.Add(new ControllerShake() {Definition = def, StartTime = Time.time});
    }

    private void OnChangeHealthAttemptListener(IDamageReceiver rec, IDamageCarrier car, float dmg)
    {
        // Only negative changes (damage) shake; healing is ignored. The shield is read at the
        // moment the event fires.
        if (dmg < 0)
        {
            if (_playerInterface.PlayerEntity.Shield > 0)
            {
                Shake(ShieldDamageShake);
            }
            else
            {
                Shake(DamageRecievedShake);
            }
        }
    }
}
