/*
 * Player ship data that, on top of the base representation setup, tints the ship's visuals with
 * the color of its player slot. The color comes from ShipDataManager.ShipTrailColors, indexed by
 * PlayerID. ShipDataManager flags decide which parts take that color: the engine idle effect, the
 * shield and the trail. OverrideUseCustomColor swaps in OverrideCustomColor for the engine effect
 * and the trail only.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Data/Entity Data/Player Entity Data", fileName = "NewPlayerEntityData")]
public class PlayerEntityData : EntityData
{
	[Header ("Weapon")]
	[UnityEngine.Serialization.FormerlySerializedAs("DefaultWeaponID")]
	public string DefaultWeaponDefinitionID;
	[Header ("Graphics")]
	public Sprite HiddenSprite;

	[Header ("Override Prevent Colors")]
	public bool OverrideUseCustomColor;
	[Header ("Ship Picking UI")]
	public int ShipDisplayDamage = 1;
	public int ShipDisplaySurvivability = 1;
	public int ShipDisplaySpeed = 1;

	public Color OverrideCustomColor = Color.white;
	public override void SetRepresentationToData (EntityRepresentationController repController, int spriteIndex)
	{
		base.SetRepresentationToData (repController, spriteIndex);

	
		// Expects the owner to be a PlayerInterface and the controller a
		// PlayerRepresentationController. PlayerID indexes ShipTrailColors directly, so with the
		// four default colors only IDs 0 to 3 are in range.
		int PlayerID = ((PlayerInterface)repController.OwnerInterface).PlayerID;
		PlayerRepresentationController PlayerRep = repController as PlayerRepresentationController;
		Color PlayerColor = ShipDataManager.Instance.ShipTrailColors[PlayerID];

		// sets to current playerID color
		PlayerRep.SetColorShiftControls (PlayerColor);

		if (PlayerRep.ShouldSetEngineIdleEffect) {
			if (EngineIdleEffectPrefab != null) {
				PlayerRep.SetEngineIdleEffect (EngineIdleEffectPrefab);
			} else {
				if (ShipDataManager.Instance.UseDefaultEngineIdleEffect) {
					PlayerRep.SetEngineIdleEffect (ShipDataManager.Instance.DefaultEngineIdleEffectPrefab);
				}
				// The warning is logged whether or not the default effect was applied.
				Debug.LogWarning ("Ship data for ship " + DisplayName + " does not have Engine Idle Effect set", repController.OwnerInterface.gameObject);
			}

			if (ShipDataManager.Instance.UsePlayerColorsForEngineIdleEffect) {
				if (OverrideUseCustomColor) {
					PlayerRep.SetEngineIdleEffectColor (OverrideCustomColor);
				} else {
					PlayerRep.SetEngineIdleEffectColor (PlayerColor);
				}
			}
		}

		if (ShipDataManager.Instance.UsePlayerColorsForShield) {
			PlayerRep.SetShieldColor (PlayerColor);
		}

		// apply the color to the trail
		if (ShipDataManager.Instance.UsePlayerColorsForTrail) {
			if (OverrideUseCustomColor) {
				PlayerRep.SetTrailColorToFade (OverrideCustomColor);
			} else {
				PlayerRep.SetTrailColorToFade (PlayerColor);
			}
		}

		// The hidden look always uses the player color, even when OverrideUseCustomColor is set.
		if (PlayerRep.HiddenRenderer != null) {
			PlayerRep.SetHiddenColor (PlayerColor);
			PlayerRep.HiddenRenderer.sprite = HiddenSprite;
		}
	}
}
