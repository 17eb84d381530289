/*
 * Cone scanner that reports the transforms of colliders inside its trigger.
 */
using UnityEngine;

public class TransformScanner : TriggerConeScanner<Transform>
{
}
