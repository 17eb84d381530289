/*
 * Keeps the on-screen key and credit counters in step with the player's shared key and credit
 * managers. Each change tweens a background colour and fires a trigger, and an increase fires an
 * extra trigger. OnEnable subscribes to both change events only once a player reference manager
 * exists and the setup flag is clear, and it seeds both texts from the current values. OnDisable
 * removes those listeners. The singleton resolves lazily by scene search if Awake has not set it
 * yet.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using UnityEngine.UI;
using TMPro;

using Random = UnityEngine.Random;

namespace Belvaren.Systems
{
    public class SharedPlayerGameplayDataUIManager : AbstractDataManager
    {
        static SharedPlayerGameplayDataUIManager _instance;
        public static SharedPlayerGameplayDataUIManager Instance { get { if (_instance == null) { _instance = FindObjectOfType<SharedPlayerGameplayDataUIManager>(); } return _instance; } }

        public Canvas MainCanvas;

        public string PopupTextSuffix = " KEY AQUIRED";
        public string[] NumberSuffix = new string[] { "st", "nd", "rd", "th" };

        [Header("Keys")]
        public Text KeysCountText;
        public SinglePhaseTweenColorGraphic KeysBackgroundColor;
        public TextMeshProUGUI KeyPickupPopupText;
        public ExternalCallTrigger OnKeysChangeTrigger = new ExternalCallTrigger();
        public ExternalCallTrigger OnKeysChangeToGreaterTrigger = new ExternalCallTrigger();

        [Header("Credits")]
        public Text CreditsCountText;
        public SinglePhaseTweenColorGraphic CreditsBackgroundColor;
        public ExternalCallTrigger OnCreditsChangeTrigger = new ExternalCallTrigger();
        public ExternalCallTrigger OnCreditsChangeToGreaterTrigger = new ExternalCallTrigger();

        bool _isSetup;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        void OnEnable()
        {
            // Canvas visibility follows the runtime gameplay UI setting each time the object is
            // enabled.
            if (MainCanvas.enabled != RuntimeGameplaySettings.Instance.ShowGameplayUI)
            {
                MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
            }

            // The flag keeps listeners from being added twice and lets OnDisable remove only what
            // was added; without a player reference manager, setup is skipped and tried again on
            // the next enable.
            if (!_isSetup && PlayerReferenceManager.RawInstance)
            {
                _isSetup = true;

                PlayerReferenceManager.Instance.SharedPlayerKeyManager.OnCurrentGalaxyPortalKeyCountChange.AddListener(OnGalaxyPortalKeyChange);
                PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.AddListener(OnCreditsChange);
                KeysCountText.text = PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount.ToString();
                CreditsCountText.text = PlayerReferenceManager.Instance.SharedPlayerCreditsManager.CurrentCredits.ToString();
            }
        }

        void OnDisable()
        {
            if (_isSetup)
            {
                _isSetup = false;

                PlayerReferenceManager.Instance.SharedPlayerKeyManager.OnCurrentGalaxyPortalKeyCountChange.RemoveListener(OnGalaxyPortalKeyChange);
                PlayerReferenceManager.Instance.SharedPlayerCreditsManager.OnCreditsChanged.RemoveListener(OnCreditsChange);
            }
            else
            {
                Debug.LogWarning("SharedPlayerGameplayDataUIManager -- OnDisable -- the manager wasn't ever setup!");
            }
        }

        void OnGalaxyPortalKeyChange(int oldCount, int newCount)
        {
            KeysCountText.text = newCount.ToString();
            KeysBackgroundColor.StartTween();
            // The suffix index is the count minus one, clamped to the array: 1 picks the first
            // entry, 2 the second, and 4 or more the last.
            KeyPickupPopupText.text = newCount.ToString() + (NumberSuffix[Mathf.Clamp(newCount - 1, 0, NumberSuffix.Length - 1)] + PopupTextSuffix);
            OnKeysChangeTrigger.Trigger();

            if (newCount > oldCount)
            {
                OnKeysChangeToGreaterTrigger.Trigger();
            }
        }

        void OnCreditsChange(int oldValue, int newValue)
        {
            CreditsCountText.text = newValue.ToString();
            CreditsBackgroundColor.StartTween();
            OnCreditsChangeTrigger.Trigger();

            // Example: going from 40 to 55 credits fires both triggers, while 55 to 27 fires only
            // the general one.
            if (newValue > oldValue)
            {
                OnCreditsChangeToGreaterTrigger.Trigger();
            }
        }

        public override void Setup(AbstractData data)
        {

        }
    }
}
