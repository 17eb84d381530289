/*
 * Sends one weapon command (press, release or a single shot) to an EntityWeaponSystemManager. The
 * manager is either fixed at spawn time, from EditTimeSystem or from this object's children. When
 * ControlTargetsWeaponSystem is set, it is instead looked up on the triggering object at every
 * Trigger.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace Belvaren.Systems.TriggerEffect
{
    public class ControlWeaponSystemEffect : AbstractEffect
    {
        public enum Type
        {
            ShootOnce,
            PressTrigger,
            ReleaseTrigger
        }

        public Type ControlType;
        public bool ControlTargetsWeaponSystem;

        public EntityWeaponSystemManager EditTimeSystem;

        private EntityWeaponSystemManager _cachedSystem;

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();

            // An assigned EditTimeSystem takes priority over both lookup modes.
            if(EditTimeSystem == null)
            {
                if(!ControlTargetsWeaponSystem)
                {
                    _cachedSystem = GetComponentInChildren<EntityWeaponSystemManager>();
                }
            }
            else
            {
                _cachedSystem = EditTimeSystem;
            }
        }

        public override void Trigger(GameObject gameObject)
        {
            if (ControlTargetsWeaponSystem)
            {
                // Overwrites the cache each time. A triggering object without a manager therefore
                // leaves it null, and the command is skipped.
                _cachedSystem = gameObject.GetComponentInChildren<EntityWeaponSystemManager>();
            }

            // Unity's object truth test also treats a destroyed manager as missing.
            if (_cachedSystem)
            {
                switch (ControlType)
                {
                    case Type.PressTrigger:
                        _cachedSystem.PressTrigger();
                        break;
                    case Type.ReleaseTrigger:
                        _cachedSystem.ReleaseTrigger();
                        break;
                    case Type.ShootOnce:
                        _cachedSystem.ShootOnce();
                        break;
                    // Reached only by values outside the enum, such as a cast integer.
                    default:
                        Debug.LogError("Undifined control type!");
                        break;
                }
            }
        }
    }
}
