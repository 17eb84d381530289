/*
 * Fills the spawned prompt's Text and Image children from an InteractableUIPartData and switches
 * their parent objects on or off. Awake caches the parent objects of the console images and the
 * starting position. Setup snaps the object back to that position each time, unless
 * SetBasePosition has replaced it. SetActiveMapping chooses the keyboard or gamepad row from the
 * players who are focusing. The SetDescription and SetTextToComponent overloads rewrite existing
 * text, optionally passing it through StringReplacer with one variable or a list of them. The
 * canvas follows the global ShowGameplayUI setting on enable and in Setup.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Belvaren.Systems
{
	[System.Serializable]
	public class InteractableUIPartDisplay : MonoBehaviour
	{
		[Header("Mapping Information")]
		public GameObject MappingsParent;
		public Text MappingPrefixText;
		public Text MappingSuffixText;
		public Image PSInputMappingConsoleImage;
		public Image XBoxInputMappingConsoleImage;
		public GameObject PCInputMappingParent;
		public GameObject ConsolePCSeparatorParent;
		public Text PCInputMappingText;

		[Header("General Information")]
		public Canvas MainCanvas;

		public GameObject HeaderParent;
		public Text HeaderText;

		public GameObject DescriptionParent;
		public Text DescriptionText;

		public Image DescriptionIcon;

        public RectTransform ContentTransform;

        public GameObject CustomDescriptionObject;
        public Text CustomDescriptionText;

		/// <summary>
		/// Parents of the two console images, found in Awake. SetActiveMapping toggles these
		/// parents rather than the images themselves.
		/// </summary>
		private GameObject _xboxMappingParent;
		private GameObject _psMappingParent;

		/// <summary>
		/// Position that Setup restores. It starts as the position captured in Awake and
		/// SetBasePosition replaces it.
		/// </summary>
		private Vector3 _originalTransformPosition;

		private Transform _transform;

		private void Awake()
		{
			if(PSInputMappingConsoleImage != null)
			{
				_psMappingParent = PSInputMappingConsoleImage.transform.parent.gameObject;
			}

			if(XBoxInputMappingConsoleImage != null)
			{
				_xboxMappingParent = XBoxInputMappingConsoleImage.transform.parent.gameObject;
			}

			_transform = transform;
			_originalTransformPosition = _transform.position;
		}

		// for when the position is not actually relative to this object but to a different position due to its use
		public void SetBasePosition(Vector3 position)
		{
			_originalTransformPosition = position;
		}

        private void OnEnable()
        {
            // Keeps the canvas in step with the global gameplay-UI setting each time the object is
            // enabled. The comparison avoids writing a value that has not changed.
            if(MainCanvas.enabled != RuntimeGameplaySettings.Instance.ShowGameplayUI)
            {
                MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
            }
        }

        public void Setup(InteractableUIPartData data, InteractableUICustomData customData, Vector2 offset)
		{
            if (MainCanvas.enabled != RuntimeGameplaySettings.Instance.ShowGameplayUI)
            {
                MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
            }

            if (data != null)
			{
				// The asset offset and the caller's offset are added together. For example, (0, 1)
				// from the data plus (0.5, 0) places the content at (0.5, 1).
				ContentTransform.anchoredPosition = data.TransformOffset + offset;
				// Non-null data shows the canvas only when the global setting allows it.
				MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;

				if(MappingPrefixText != null)
				{
                    // An empty prefix hides the prefix's parent object. The text is still written
                    // either way.
                    bool shouldBeActive = data.MappingPrefixText.Length > 0;

                    if(shouldBeActive != MappingPrefixText.transform.parent.gameObject.activeSelf)
                    {
                        MappingPrefixText.transform.parent.gameObject.SetActive(shouldBeActive);
                    }

                    MappingPrefixText.text = data.MappingPrefixText;
				}

				if (MappingSuffixText != null)
				{
                    bool shouldBeActive = data.MappingSuffixText.Length > 0;

                    if(shouldBeActive != MappingSuffixText.transform.parent.gameObject.activeSelf)
                    {
                        MappingSuffixText.transform.parent.gameObject.SetActive(shouldBeActive);
                    }

                    MappingSuffixText.text = data.MappingSuffixText;
				}

				if (PCInputMappingText != null)
				{
					// With no keyboard player, the keyboard text is cleared instead of being
					// looked up.
					PCInputMappingText.text = InputManager.HasKeyboardPlayer ? data.PCInputMappingText : string.Empty;
				}

				if(XBoxInputMappingConsoleImage != null)
				{
					// This sprite is null when no active player uses a gamepad, because that is
					// what XBoxInputMappingConsoleIcon returns then.
					XBoxInputMappingConsoleImage.sprite = data.XBoxInputMappingConsoleIcon;
				}

				if(DescriptionIcon != null)
				{
                    if(data.UseDescriptionIcon != DescriptionIcon.transform.parent.gameObject.activeSelf)
                    {
                        DescriptionIcon.transform.parent.gameObject.SetActive(data.UseDescriptionIcon);
                    }

					DescriptionIcon.sprite = data.DescriptionIcon;

                    // Without the colour flag the tint goes back to white, so a colour from an
                    // earlier Setup does not carry over.
                    if(data.UseDescriptionIconColor)
                    {
                        DescriptionIcon.color = data.DescriptionIconColor;
                    }
                    else
                    {
                        DescriptionIcon.color = Color.white;
                    }
				}

                HeaderText.text = data.HeaderText;

                // Order is base text, then the per-instance suffix, then the asset suffix. For
                // example, "Open" + " (locked)" + "." gives "Open (locked).". An empty
                // per-instance suffix is skipped.
                if((customData != null) && (!string.IsNullOrEmpty(customData.DescriptionTextSuffix)))
                {
                    DescriptionText.text = data.DescriptionText + customData.DescriptionTextSuffix + data.DescriptionTextSuffix;
                }
                else
                {
                    DescriptionText.text = data.DescriptionText + data.DescriptionTextSuffix;
                }

                if (MappingsParent != null)
				{
					MappingsParent.SetActive(data.ShowMappingSection);
				}

				if(HeaderParent && HeaderParent.activeSelf != data.UseHeader)
				{
					HeaderParent.SetActive(data.UseHeader);
				}

				if(DescriptionParent && DescriptionParent.activeSelf != data.UseDescription)
				{
					DescriptionParent.SetActive(data.UseDescription);
				}

                // The cast to Vector2 drops z, so the restored position always has z = 0.
                _transform.position = (Vector2)_originalTransformPosition;

                // Each Setup hides any custom description shown by an earlier SetCustomDescription
                // call.
                CustomDescriptionObject.SetActive(false);
            }
            else
			{
				// Null data hides the prompt by turning the canvas off, whatever the global
				// setting says.
				MainCanvas.enabled = false;
			}
		}

		/// <summary>
		/// A gamepad number above zero turns on the gamepad row, and exactly zero turns on the
		/// keyboard row. A negative number turns on neither. The PS flag is never set on this path,
		/// so the PS row is hidden.
		/// </summary>
		public void SetActiveMapping(List<PlayerInterface> playerInterfaces)
		{
			bool isActivePCMapping = false;
			bool isActivePSMapping = false;
			bool isActiveXboxMapping = false;

			for (int i = 0; i < playerInterfaces.Count; i++)
			{
				int gamepadNum = InputManager.GetPlayerGamepadNumber(playerInterfaces[i].PlayerID);

				// may change this later, currently PS controller is not supported so will always be assigned to xbox mapping
				if (gamepadNum > 0)
				{
					isActiveXboxMapping = true;
				}
				else if (gamepadNum == 0)
				{
					isActivePCMapping = true;
				}
			}

			SetActiveMapping(isActivePCMapping, isActivePSMapping, isActiveXboxMapping);
		}

		private void SetActiveMapping(bool isActivePCMapping, bool isActivePSMapping, bool isActiveXboxMapping)
		{
			if (PCInputMappingParent != null)
			{
				PCInputMappingParent.SetActive(isActivePCMapping);
			}

			if (_xboxMappingParent != null)
			{
				_xboxMappingParent.SetActive(isActiveXboxMapping);
			}

			if (_psMappingParent != null)
			{
				_psMappingParent.SetActive(isActivePSMapping);
			}

			// The separator shows only when the keyboard row and a console row are both on. One
			// keyboard player and one gamepad player give true; two gamepad players give false.
			bool shouldShowSeparator = isActivePCMapping && (isActivePSMapping || isActiveXboxMapping);

			if (ConsolePCSeparatorParent != null && ConsolePCSeparatorParent.activeSelf != shouldShowSeparator)
			{
				ConsolePCSeparatorParent.SetActive(shouldShowSeparator);
			}
		}

		public enum InteractableUIDisplayPartType
		{
			Header,
			Description,
			Prefix,
			Suffix
		}

		public void SetHeader(string text)
		{
			if(HeaderText != null)
			{
				HeaderText.text = text;
			}
		}

		public void SetDescription(List<string> vars)
		{
			SetTextToComponent(DescriptionText, vars);
		}

		/// <summary>
		/// A single string is treated as a variable applied to the current description, not as new
		/// text. With one argument, C# picks this overload over the (text, vars) form because that
		/// form needs its default argument.
		/// </summary>
		public void SetDescription(string var)
		{
			SetTextToComponent(DescriptionText, var);
		}

		/// <summary>
		/// Replaces the description with text. When vars is left null, no substitution happens.
		/// </summary>
		public void SetDescription(string text, List<string> vars = null)
		{
			SetTextToComponent(DescriptionText, text, vars);
		}

		public void SetDescription(string text, string var)
		{
			SetTextToComponent(DescriptionText, text, var);
		}

		// returns null if it should not even be modifiable
		public Text GetTextComponentByType(InteractableUIDisplayPartType type)
		{
			// Any value other than Description, Header and Prefix, Suffix included, returns
			// MappingSuffixText.
			switch (type)
			{
				case InteractableUIDisplayPartType.Description:
					return DescriptionText;
				case InteractableUIDisplayPartType.Header:
					return HeaderText;
				case InteractableUIDisplayPartType.Prefix:
					return MappingPrefixText;
				default: // suffix
					return MappingSuffixText;
			}
		}

        /// <summary>
        /// Shows the extra description block. Setup hides it again, so this must be called after
        /// Setup.
        /// </summary>
        public void SetCustomDescription(string text)
        {
            CustomDescriptionText.text = text;
            CustomDescriptionObject.SetActive(true);
        }

		public void SetTextToComponent(Text textComponent, string text, string var = "") // second argument is what current features support, but can be expanded upon later
		{
			if(textComponent != null)
			{
				// An empty var writes the text unchanged. Otherwise the text is passed through
				// StringReplacer with that one variable.
				if(var.Length < 1)
				{
					textComponent.text = text;
				}
				else
				{
					textComponent.text = StringReplacer.GetString(text, var);
				}
			}
		}

		public void SetTextToComponent(Text textComponent, string text, List<string> vars)
		{
			if (textComponent != null)
			{
				// Only a null list skips substitution. An empty list still goes through
				// StringReplacer.
				if (vars == null)
				{
					textComponent.text = text;
				}
				else
				{
					textComponent.text = StringReplacer.GetString(text, vars);
				}
			}
		}

		public void SetTextToComponent(Text textComponent, List<string> vars)
		{
			if (textComponent != null)
			{
				// Uses the text the component already shows as the template. A second call
				// therefore works on text that has already been substituted.
				SetTextToComponent(textComponent, textComponent.text, vars);
			}
		}

		public void SetTextToComponent(Text textComponent, string var = "") // second argument is what current features support, but can be expanded upon later
		{
			if (textComponent != null)
			{
				SetTextToComponent(textComponent, textComponent.text, var);
			}
		}
	}

}
