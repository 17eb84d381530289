/*
 * Passes a bullet's Setup and damage modifier on to every IDamageCarrier under this object,
 * inactive children included, so the extra carriers share the bullet's owner, parent and damage.
 */
using UnityEngine;

public class AdditionalDamageCarrierAddon : AbstractBulletAddon
{
	private IDamageCarrier[] _additionalCarriers;

	public override void Setup(TargetInterface owner, IDamageCarrier parent)
	{
		base.Setup(owner, parent);

		if (_additionalCarriers == null)
		{
			// The child list is fetched once by whichever method runs first and then cached, so
			// carriers added later are not included.
			_additionalCarriers = GetComponentsInChildren<IDamageCarrier>(true);
		}

		for (int i = 0; i < _additionalCarriers.Length; i++)
		{
			// GetComponentsInChildren also returns this component, so it is skipped to avoid
			// calling itself again.
			if(_additionalCarriers[i] as AdditionalDamageCarrierAddon != this)
			{
				_additionalCarriers[i].Setup(owner, parent);
			}
		}
	}

	public override void SetDamageModifier(float damageModifier)
	{
		base.SetDamageModifier(damageModifier);

		if (_additionalCarriers == null)
		{
			_additionalCarriers = GetComponentsInChildren<IDamageCarrier>(true);
		}

		for (int i = 0; i < _additionalCarriers.Length; i++)
		{
			if (_additionalCarriers[i] as AdditionalDamageCarrierAddon != this)
			{
				_additionalCarriers[i].SetDamageModifier(damageModifier);
			}
		}
	}
}
