/*
 * Fires the trigger when the occlusion system reports this object as activated or occluded,
 * depending on Type. The plain variants fire on every matching report. The Once variants fire only
 * on the first matching report after a spawn, because OnSpawnEnable resets both flags.
 */
using UnityEngine;

using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class OnOcclusionStatusChangedTrigger : AbstractTrigger, IOcclusionActivatable
    {
        public enum ChangeType { Occluded, Activated, OccludedOnce, ActivatedOnce }

        public ChangeType Type;

        private bool _wasActivated;
        private bool _wasOccluded;

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();

            _wasActivated = false;
            _wasOccluded = false;
        }

        public void SetOcclusionActivated(bool value)
        {
            if (value)
            {
                if (Type == ChangeType.Activated)
                {
                    Trigger();

                }
                else if (Type == ChangeType.ActivatedOnce && _wasActivated == false)
                {
                    Trigger();

                }
                // Recorded for every activation, whatever Type is set.
                _wasActivated = true;
            }
            else
            {
                if (Type == ChangeType.Occluded)
                {
                    Trigger();

                }
                else if (Type == ChangeType.OccludedOnce && _wasOccluded == false)
                {
                    Trigger();
                }

                _wasOccluded = true;
            }
        }

        /// <summary>
        /// Gives the occlusion system this GameObject through the IOcclusionActivatable interface.
        /// </summary>
        public GameObject GetMyGameObject()
        {
            return gameObject;
        }
    }
}
