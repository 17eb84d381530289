/*
 * Damage targets expose owner and last dealer; ChangeHealth returns a float.
 */
using UnityEngine;

public interface IDamageReceiver{
	IDamageCarrier LastDamageDealer {get;}
	TargetInterface Owner { get; }
	float ChangeHealth(IDamageCarrier carrier, float tryAmount);
}
