/*
 * Damage carriers expose an owner and 2D position, take setup and a damage modifier.
 */
using UnityEngine;

public interface IDamageCarrier {
	TargetInterface Owner { get; }
	Vector2 Position { get; }
	void Setup(TargetInterface owner, IDamageCarrier parent);
	void SetDamageModifier(float damageModifier);
}
