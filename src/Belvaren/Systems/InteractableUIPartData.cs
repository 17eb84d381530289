/*
 * ScriptableObject asset that describes what an interaction prompt shows: a header, a description
 * with an optional icon and tint, mapping prefix and suffix text, and an offset. The display
 * component reads these fields when it is set up. The two computed properties look up the input
 * binding for Action each time they are read, not when the asset is loaded.
 * InteractableUICustomData holds a suffix for one instance that is inserted into the description.
 */
using UnityEngine;

namespace Belvaren.Systems
{
	[CreateAssetMenu(menuName = "Data/Interactable/InteractableUIPartData", fileName = "InteractableUIPartData")]
	public class InteractableUIPartData: ScriptableObject
	{
		public bool HasActionIcon = true;

		[Header("Mapping Information")]
		public bool ShowMappingSection = false;
		public string MappingPrefixText;
		public string MappingSuffixText;
		public ContextAction Action;

		[Header("General Information")]
		public bool UseHeader = true;
		public string HeaderText;

		public bool UseDescription = true;
		public string DescriptionText;
		public bool UseDescriptionIcon = false;
		public Sprite DescriptionIcon = null;
        public bool UseDescriptionIconColor = false;
		public string DescriptionTextSuffix = string.Empty;
		public bool ShouldUseCustomDescription = false;
        public Color DescriptionIconColor = Color.white;

		[Header("Offset")]
		public Vector2 TransformOffset;

		public Sprite XBoxInputMappingConsoleIcon
		{
			get
			{
				Sprite s = null;

				// Each active player whose gamepad number is not zero overwrites s, so the last
				// such player visited wins. If no player qualifies, the property returns null.
				PlayerReferenceManager.Instance.ForeachActivePlayer((PlayerData pdata) => {

					if(InputManager.GetPlayerGamepadNumber(pdata.PlayerID) != 0)
					{
						s = InputHelper.GetPlayerGamepadActionSprite(Action, pdata.PlayerID).DisplaySprite;
					}
				});
				return s;
			}
		}

		public string PCInputMappingText
		{
			get
			{
				return InputHelper.GetPlayerKeyboardActionString(Action, InputManager.KeyboardPlayerNumber);
			}
		}
	}

    [System.Serializable]
    public class InteractableUICustomData
    {
        public string DescriptionTextSuffix;
    }
}
