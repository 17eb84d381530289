/*
 * Fires the inherited trigger once the object has stayed visible, or stayed invisible, for a set
 * time. Unity's OnBecameVisible and OnBecameInvisible callbacks update CurrentVisibleState and
 * ignore repeats of the same state. Entering the chosen state starts a wait coroutine, or triggers
 * at once when the delay is zero or less. Leaving that state stops any pending wait. OnEnable can
 * seed the state from an override value, and a quit flag keeps teardown callbacks from touching
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class TimedOnVisibilityChangeTrigger : AbstractTrigger
    {
        public enum VisibleStateType
        {
            Undefined,
            Visible,
            Invisible
        }
        
        public enum ActivationType
        {
            OnBecameVisible,
            OnBecameInvisible
        }
        
		[Header("Inner state")]
        public VisibleStateType CurrentVisibleState = VisibleStateType.Undefined;
		
		[Header("Activation and tracking")]
        public ActivationType MyActivationType = ActivationType.OnBecameVisible;
        public float TimeToKeepVisibilityBeforeActivation = 1f;
		
		public bool UseOnlyIfActiveInHierarchy = true;

        private Coroutine _waitingCoroutine;
        
        private void StartWaiting()
        {
            // A zero or negative delay fires immediately and starts no coroutine.
            if (TimeToKeepVisibilityBeforeActivation <= 0f)
            {
                Trigger(this.gameObject);
            }
            else
            {
                _waitingCoroutine = StartCoroutine(Wait());
            }
        }

        private void StopWaiting()
        {
            if (_waitingCoroutine != null)
            {
                StopCoroutine(_waitingCoroutine);
                
                _waitingCoroutine = null;
            }
        }
        
        private WaitForSeconds _wfs;
        private IEnumerator Wait()
        {
            // The WaitForSeconds is built once and reused, so the delay read on the first wait
            // applies to every later wait.
            if (_wfs == null)
            {
                _wfs = new WaitForSeconds(TimeToKeepVisibilityBeforeActivation);
            }
            
            yield return _wfs;
            
            Trigger();
        }
		
		[Header("Override values")]
		public bool SetOverrideVisibleStateOnEnable = true;
		public VisibleStateType OverrideVisibleState = VisibleStateType.Undefined;
		
		private void OnEnable()
		{
			// Seeds the state only while it is still Undefined, so a state already set by a
			// visibility callback survives re-enabling.
			if (SetOverrideVisibleStateOnEnable && CurrentVisibleState == VisibleStateType.Undefined)
			{
				CurrentVisibleState = OverrideVisibleState;
			}
		}

        private void OnDisable()
        {
            // While the application quits, the pending wait is left alone instead of being
            // stopped.
            if (!_isApplicationQuitting)
            {
                StopWaiting();   
            }
        }
		
		private void OnBecameVisible()
        {
			// A repeated callback for the same state is ignored, so a running wait is never
			// restarted.
			if (CurrentVisibleState != VisibleStateType.Visible)
			{
				CurrentVisibleState = VisibleStateType.Visible;
				
				// With UseOnlyIfActiveInHierarchy set on an inactive object, the state is still
				// recorded but no wait starts or stops.
				if (UseOnlyIfActiveInHierarchy == false || gameObject.activeInHierarchy)
				{
					// Any activation type other than OnBecameInvisible waits on visibility, while
					// becoming visible cancels a wait for invisibility.
					if (MyActivationType != ActivationType.OnBecameInvisible)
					{
						StartWaiting();
					}
					else
					{
						StopWaiting();
					}
				}
			}
        }

        private void OnBecameInvisible()
        {
            // Once quitting has begun, this callback changes neither the state nor the wait.
            if (!_isApplicationQuitting && CurrentVisibleState != VisibleStateType.Invisible)
			{
				CurrentVisibleState = VisibleStateType.Invisible;
				
				if (UseOnlyIfActiveInHierarchy == false || gameObject.activeInHierarchy)
				{
					if (MyActivationType == ActivationType.OnBecameInvisible)
					{
						StartWaiting();
					}
					else
					{
						StopWaiting();
					}
				}
			}
        }
        
        private bool _isApplicationQuitting = false;
        private void OnApplicationQuit()
        {
            _isApplicationQuitting = true;
        }
    }
}
