/*
 * Manages the prompt display for an interactable object. It spawns the world-canvas prefab from
 * the pool when first needed, keeps the spawned transform, and shows or hides the display as
 * players gain and lose focus. The players who are focusing are kept in a list, which is passed to
 * the display's SetActiveMapping. While the game is in a story dialog state the display is hidden,
 * and it is shown again afterwards if it was visible before. Focus flags, the dialog memory and
 * the player list reset on enable or disable.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Belvaren.Systems
{
	[System.Serializable]
	public class InteractableUIPartLoader : PoolSpawnedMonoBehaviour, IInteractable
	{
		public bool FollowPosition = false;
		public Vector3 InteractableDisplayPositionOffset = Vector3.zero;
        public bool UpdatePositionAtFocus = false;

        [Header("Default Display Data")]
		public bool SetDefaultDisplayData = false;
		public InteractableUIPartData DefaultDisplayUIData;

		[Header("Focus Trigger Actions")]
		public bool UseFocusActivationAndDeactivation;
        public bool UseOnDisabledLoaderDeactivationOfDisplay;

        [Header("Read Only")]
        public InteractableUIPartDisplay InteractableUIPartDisplay;
        /// <summary>
        /// When false, OnFocused still records the player and raises its events, but it neither
        /// spawns nor updates the display.
        /// </summary>
        public bool IsInteractableDisplayUIEnabled = true;
        public SafeEvent OnFirstFocusEvent = new SafeEvent();
        public SafeEvent OnFocusedEvent = new SafeEvent();
        public SafeEvent OnLoseFocusEvent = new SafeEvent();

        private Transform _myTransform;
		private Transform MyTransform
		{
			get 
			{ 
				if(_myTransform == null)
				{
					_myTransform = transform;
				}

				return _myTransform; 
			}
		}

		private Transform _displayUITransform;

		/// <summary>
		/// Reset on each enable, so OnFirstFocusEvent fires once per enabled period, not once per
		/// object lifetime.
		/// </summary>
		private bool _isFirstFocusCalled = false;
        private bool _wasUIActive = false;

        public bool IsFirstFocusCalled { get { return _isFirstFocusCalled; } }

		/// <summary>
		/// Add does not check for duplicates, so a player who focuses twice without losing focus
		/// appears twice. Remove takes out only one entry.
		/// </summary>
		private List<PlayerInterface> _playersInFocus = new List<PlayerInterface>();

		private void Awake()
		{
			_myTransform = transform;
        }

        /// <summary>
        /// The game-state listener is added here and removed only in OnDestroy, so it stays
        /// attached while the object is disabled.
        /// </summary>
        protected override void OnFirstEnable()
        {
            base.OnFirstEnable();

            // this should probably never fail but to avoid running it if the instance does not exist!
            if (PlayerReferenceManager.RawInstance != null)
            {
                PlayerReferenceManager.Instance.OnGameStateChangedTunnelEvent.AddListener(OnGameStateChangedListener);
            }
        }

        private void OnDestroy()
        {
            if(PlayerReferenceManager.RawInstance != null)
            {
                PlayerReferenceManager.Instance.OnGameStateChangedTunnelEvent.RemoveListener(OnGameStateChangedListener);
            }
        }

        /// <summary>
        /// Entering a story dialog hides the display after recording whether it was visible.
        /// Leaving one shows it again only if it was. Any other transition changes nothing.
        /// </summary>
        private void OnGameStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
        {
            // need to disable this object
            if(newState is GameStateStoryDialog)
            {
                if(InteractableUIPartDisplay != null)
                {
                    _wasUIActive = InteractableUIPartDisplay.gameObject.activeSelf;

                    SetInteractableUIPartDisplayActive(false);
                }
            }
            else if(oldState is GameStateStoryDialog)
            {
                if ((InteractableUIPartDisplay != null) && _wasUIActive)
                {
                    SetInteractableUIPartDisplayActive(true);
                }
            }
        }

        protected override void OnEachEnable()
		{
			base.OnEachEnable();

			_isFirstFocusCalled = false;
		}

		protected override void OnEachDisable()
		{
			base.OnEachDisable();

            if(UseOnDisabledLoaderDeactivationOfDisplay)
            {
                // for cases where players run off from deactivated state, also for cases where the UI part was not despawned before deactivated because it was eventually handed back to editor, meaning objects relied on Start() rather than OnSpawnEnable
                if(InteractableUIPartDisplay != null)
			    {
				    SetInteractableUIPartDisplayActive(false);
			    }
            }

            // Cleared so that a dialog ending after a later re-enable does not bring back a
            // display that was visible before the disable.
            _wasUIActive = false;

            // Players are dropped without calling OnLoseFocus, so OnLoseFocusEvent is not raised
            // for them.
            _playersInFocus.Clear();
		}

		private void Update()
		{
			if (FollowPosition && _displayUITransform != null)
			{
				// Moves only the display root to this object each frame. The configured offset
				// still reaches the content through the anchored position set in Setup.
				_displayUITransform.position = transform.position;
			}
		}

		public void CreateInteractableUIPartDisplay()
		{
			Transform spawnedDisplayUITransform = SpawnUIPartDisplay();

			if (spawnedDisplayUITransform != null)
			{
				_displayUITransform = spawnedDisplayUITransform;
				// The display component is searched for on the spawned root and its children.
				// Default data is applied only when SetDefaultDisplayData is set, with the offset
				// field used as the anchored offset.
				InteractableUIPartDisplay = spawnedDisplayUITransform.GetComponentInChildren<InteractableUIPartDisplay>();

				if (SetDefaultDisplayData)
				{
					InteractableUIPartDisplay.Setup(DefaultDisplayUIData, null, InteractableDisplayPositionOffset);
				}
			}
		}

		public InteractableUIPartDisplay GetInteractableUIPartDisplay()	
		{ 
			if(InteractableUIPartDisplay == null)
			{
				CreateInteractableUIPartDisplay();
			}

			return InteractableUIPartDisplay; 
		}

		public void SetInteractableUIPartDisplayActive(bool active)
		{
			// Creates the display on demand. If the prefab is missing, the display stays null and
			// the call does nothing.
			if(InteractableUIPartDisplay == null)
			{
				CreateInteractableUIPartDisplay();
			}

			if (InteractableUIPartDisplay != null)
			{
				InteractableUIPartDisplay.gameObject.SetActive(active);
			}
		}

		public void RefreshUIPartDisplay()
		{
			// Shows the display while anyone is focusing and hides it otherwise, spawning it first
			// if needed.
			SetInteractableUIPartDisplayActive(_playersInFocus.Count > 0);
		}

        private void OnDrawGizmosSelected()
        {
            Vector3 dir = InteractableDisplayPositionOffset;
            float mag = InteractableDisplayPositionOffset.magnitude;

            // Nothing is drawn for a zero offset. The arrow is green, points along the offset and
            // is as long as the offset.
            if (mag > 0)
            {
                Vector3 a = transform.position;
                GizmoUtilities.DrawArrow(a, dir.normalized, Color.green, mag, Mathf.Min(0.2f, mag), 30);
            }
        }

        public void OnFocused(PlayerInterface playerInterface)
        {
            // The player is recorded before the enabled check, so OnLoseFocus can remove the
            // player either way.
            _playersInFocus.Add(playerInterface);

            if (!IsInteractableDisplayUIEnabled)
            {
                return;
            }

            if (InteractableUIPartDisplay == null)
            {
                CreateInteractableUIPartDisplay();
            }

            if (InteractableUIPartDisplay != null)
            {
                InteractableUIPartDisplay.SetActiveMapping(_playersInFocus);

                if (UseFocusActivationAndDeactivation)
                {
                    SetInteractableUIPartDisplayActive(true);

                    // Moves the display root onto this object and makes that the base position
                    // Setup restores to.
                    _displayUITransform.position = MyTransform.position;
                    InteractableUIPartDisplay.SetBasePosition(_displayUITransform.position);
                }

                // Does the same repositioning without changing visibility. When both flags are
                // set, it simply repeats the step.
                if(UpdatePositionAtFocus)
                {
                    _displayUITransform.position = MyTransform.position;
                    InteractableUIPartDisplay.SetBasePosition(_displayUITransform.position);
                }
            }

            // On the first focus after an enable, the first-focus event runs before the ordinary
            // focus event.
            if (!_isFirstFocusCalled)
            {
                OnFirstFocusEvent.Invoke();
                _isFirstFocusCalled = true;
            }

            OnFocusedEvent.Invoke();
        }

		public void OnInteract(PlayerInterface playerInterface)
		{

		}

		public void OnLoseFocus(PlayerInterface playerInterface)
		{
            _playersInFocus.Remove(playerInterface);

            // Outside focus activation mode the display is left as it is. OnLoseFocusEvent fires
            // only in that mode, and only when the last player leaves.
            if (UseFocusActivationAndDeactivation && InteractableUIPartDisplay != null)
			{
				if(_playersInFocus.Count < 1)
				{
					SetInteractableUIPartDisplayActive(false);
                    OnLoseFocusEvent.Invoke();
				}
				else
				{
					InteractableUIPartDisplay.SetActiveMapping(_playersInFocus);
				}
			}
		}

		public void OnInteractContinuous(PlayerInterface playerInterface)
		{

		}

        private Transform SpawnUIPartDisplay()
        {
            // The prefab comes from UIDisplayDataManager. The instance is spawned at this object's
            // position with no parent, so it moves with this object only through FollowPosition or
            // focus repositioning.
            GameObject uiPartPrefab = Belvaren.Data.UIDisplayDataManager.Instance.InteractionWorldCanvasPrefab;

            Transform spawned = null;

            if (uiPartPrefab != null)
            {
                spawned = Utilities.Pool.Instance.Spawn(uiPartPrefab.transform, MyTransform.position, Quaternion.identity, null);
            }


            return spawned;
        }
    }

}
