/*
 * Presses the agent's trigger when its aim is close enough to the target, and can stop after a set
 * time. OnAwake fetches the tree variable named Target. OnStart resolves the weapon system manager
 * and tries a first press through CheckShoot. Each OnUpdate retries the press while the weapon is
 * not shooting. Once ShootTime seconds have passed since the last press, it releases the trigger
 * and succeeds. Pausing and ending release the trigger, and unpausing tries to press again.
 */
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren/Weapon Systems")]
    public class Shoot : BaseActionTask
    {
        /// <summary>
        /// Protected so that ShootAt can point it at its own target.
        /// </summary>
        protected SharedTargetInterface _target;
        protected EntityWeaponSystemManager _weaponSystemManager;
        /// <summary>
        /// Time.time of the latest press, written only by CheckShoot.
        /// </summary>
        private float _shootStartTime;
        /// <summary>
        /// Zero or negative disables the timed stop, so the task keeps running until it fails or is
        /// interrupted.
        /// </summary>
        public float ShootTime = -1.0f;
        /// <summary>
        /// In degrees, compared against Vector2.Angle between the aim direction and the direction
        /// to the target.
        /// </summary>
        public float MaxOffsetAngle = 30.0f;

        public override void OnAwake()
        {
            base.OnAwake();
            _target = (Owner.GetVariable("Target") as SharedTargetInterface);
        }

        public override void OnStart()
        {
            base.OnStart();

            if (MyInterface.Value != null && MyInterface.Value.AsEntityInterface != null)
            {
                _weaponSystemManager = MyInterface.Value.AsEntityInterface.WeaponSystemManager;
            }

            if (_weaponSystemManager != null)
            {
                CheckShoot();
            }
        }

        public override TaskStatus OnUpdate()
        {
            // Checked every update, so losing the ability to shoot ends the task even while the
            // trigger is held.
            if (_weaponSystemManager == null || !_weaponSystemManager.CanShoot)
                return TaskStatus.Failure;

            if(!_weaponSystemManager.IsShooting)
            {
                CheckShoot();
            }
            else if(ShootTime > 0.0f && Time.time - _shootStartTime > ShootTime)
            {
                _weaponSystemManager.ReleaseTrigger();

                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        public override void OnPause(bool paused)
        {
            base.OnPause(paused);

            if (paused)
            {
                _weaponSystemManager.ReleaseTrigger();
            }
            else
            {
                CheckShoot();
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();

            if(_weaponSystemManager != null)
            {
                _weaponSystemManager.ReleaseTrigger();
            }
        }

        public void CheckShoot()
        {
            if (_target != null && _target.Value != null)
            {
                Vector2 vAim = _weaponSystemManager.AimDirection;
                // The Vector3 difference becomes a Vector2 in the angle call below, which drops z.
                Vector3 vDirToTarget = _target.Value.Position - MyInterface.Value.Position;

                // With the default of 30, a target 20 degrees off the aim fires; one 40 degrees
                // off waits for a later update.
                if (Vector2.Angle(vAim, vDirToTarget) < MaxOffsetAngle)
                {
                    _weaponSystemManager.PressTrigger();
                    _shootStartTime = Time.time;
                }
            }
            else
            {
                // With no target there is no angle to check, so the trigger is pressed at once.
                _weaponSystemManager.PressTrigger();
                _shootStartTime = Time.time;
            }
        }
    }
}
