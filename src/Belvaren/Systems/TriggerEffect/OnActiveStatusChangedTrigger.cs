/*
 * Holds two lifecycle triggers. The first fires its effect at the enable, disable or pool point
 * selected by Type. The second makes that effect wait until GameLogic is in GameStatePlaying and
 * its substate is no longer TravellingPlayingSubstate. Waiting uses coroutines that poll once per
 * frame.
 */
using System.Collections;

using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
	/// <summary>
	/// Fires its effect on the enable, disable or pool lifecycle point chosen by Type.
	/// </summary>
	public class OnActiveStatusChangedTrigger : AbstractTrigger
	{
		public enum ChangeType { Enabled, Disabled, Both, OnSpawned, OnFirstEnable, OnDespawned, }

		public ChangeType Type;

        protected override void OnFirstEnable()
        {
            base.OnFirstEnable();

            if(Type == ChangeType.OnFirstEnable)
            {
                Trigger(gameObject);
            }
        }

        protected override void OnSpawnEnable()
        {
            base.OnSpawnEnable();

            if(Type == ChangeType.OnSpawned)
            {
                Trigger(gameObject);
            }
        }

        protected override void OnDespawnDisable()
        {
            base.OnDespawnDisable();

            if(Type == ChangeType.OnDespawned)
            {
                Trigger(gameObject);
            }
        }

        protected override void OnEachEnable()
		{
			base.OnEachEnable();

			// Both fires on every enable and on every disable.
			if (Type == ChangeType.Enabled || Type == ChangeType.Both)
			{
				Trigger(gameObject);
			}
		}

		protected override void OnEachDisable()
		{
			base.OnEachDisable();

			if (Type == ChangeType.Disabled || Type == ChangeType.Both)
			{
				Trigger(gameObject);
			}
        }
	}

    public class OnActiveStatusGameplayChangedTrigger : OnActiveStatusChangedTrigger
    {
        /// <summary>
        /// Fires at once in the normal substate. Otherwise a coroutine waits: for the substate
        /// only, or for the playing state first when the game is not playing at all.
        /// </summary>
        public override void Trigger(GameObject go)
        {
            GameStatePlaying gameState = GameLogic.Instance.CurrentState as GameStatePlaying;

            if (gameState != null)
            {
                if(gameState.CurrentState is NormalPlayingSubstate)
                {
                    base.Trigger(go);
                }
                else
                {
                    // The coroutine runs on this component, so disabling the object cancels any
                    // pending effect. Fired as the object turns inactive, it runs on GameLogic.
                    (gameObject.activeInHierarchy ? (MonoBehaviour)this : GameLogic.Instance).StartCoroutine(WaitForPlayingSubstate(go, gameState));
                }
            }
            else
            {
                (gameObject.activeInHierarchy ? (MonoBehaviour)this : GameLogic.Instance).StartCoroutine(WaitForPlayingState(go));
            }
        }

        /// <summary>
        /// Checks once per frame until GameStatePlaying is current, then either fires directly or
        /// hands off to the substate wait.
        /// </summary>
        IEnumerator WaitForPlayingState(GameObject go)
        {
            while(!(GameLogic.Instance.CurrentState is GameStatePlaying))
            {
                yield return null;
            }

            GameStatePlaying playingState = GameLogic.Instance.CurrentState as GameStatePlaying;

            if (playingState.CurrentState is NormalPlayingSubstate)
            {
                base.Trigger(go);
            }
            else
            {
                // Yielding the nested enumerator runs it to completion before this coroutine ends.
                yield return WaitForPlayingSubstate(go, playingState);
            }
        }

        IEnumerator WaitForPlayingSubstate(GameObject go, GameStatePlaying playingState)
        {
            // Waits only while the substate is TravellingPlayingSubstate; any other substate lets
            // the effect fire. The state object passed in is checked each frame, not the current
            // game state.
            while(playingState.CurrentState is TravellingPlayingSubstate)
            {
                yield return null;
            }

            base.Trigger(go);
        }
    }
}
