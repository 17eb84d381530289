/*
 * Fires the trigger's effect on the interacting player's object when an interaction happens. The
 * focus and continuous hooks do nothing. When UseRaycastCheckForTarget is set, a 2D raycast from
 * this object toward the player on BlockingRaycastMask cancels the effect if it hits anything.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
	public class InteractTrigger: AbstractTrigger, IInteractable
	{
        [Header("Line Check")]
        public bool UseRaycastCheckForTarget = false;
        public LayerMask BlockingRaycastMask;

        private Transform _myTransform = null;

        public void OnFocused(PlayerInterface playerInterface)
		{

		}

		public void OnInteractContinuous(PlayerInterface playerInterface)
		{

		}

		public void OnLoseFocus(PlayerInterface playerInterface)
		{

		}

		public void OnInteract(PlayerInterface playerInterface)
		{
            bool shouldTrigger = true;
            if(UseRaycastCheckForTarget)
            {
                if(_myTransform == null)
                {
                    _myTransform = transform;
                }

                Vector3 fromMe = playerInterface.Position - _myTransform.position;

                // The ray length is the distance to the player, so blockers behind the player do
                // not cancel the trigger.
                if (Physics2D.Raycast(_myTransform.position, fromMe, fromMe.magnitude, BlockingRaycastMask))
                {
                    shouldTrigger = false;
                }
            }

            if(shouldTrigger)
            {
                Trigger(playerInterface.gameObject);
            }
		}
	}
}
